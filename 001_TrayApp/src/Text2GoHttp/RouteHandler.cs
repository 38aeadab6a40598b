/*
 * Abstract base for request handlers, each holding a list of URL prefixes seeded by its
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace Text2GoHttp {
    abstract internal class RouteHandler {
        internal abstract void HandleRequest(String request, String form, HttpListenerContext context);
        List<String> urls = new List<String>();
        internal RouteHandler(String url) {
            urls.Add(url);
        }
        /// <summary>
        /// Returns the live list, so additions made through it change this handler's prefixes.
        /// </summary>
        internal List<String> Prefixes {
            get { return urls; }
        }
    }
}
