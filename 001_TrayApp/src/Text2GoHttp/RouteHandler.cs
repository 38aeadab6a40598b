/*
 * Abstract base for request handlers, each holding a list of file extensions seeded by its
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace Text2GoHttp {
    abstract internal class RouteHandler {
        internal abstract void HandleRequest(String filename, String ext, HttpListenerContext context);
        List<String> extensions = new List<String>();
        internal RouteHandler(String extension) {
            extensions.Add(extension);
        }
        /// <summary>
        /// Returns the live list, so additions made through it change this handler's extensions.
        /// </summary>
        internal List<String> Extensions {
            get { return extensions; }
        }
    }
}
