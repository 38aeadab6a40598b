/*
 * Runs a local HttpListener that answers favicon requests with a GIF made from a bundled bitmap,
 * hands paths with a registered extension to a RouteHandler, and otherwise looks the path up as an
 * HTTP command. Start arms the first BeginGetContext, OnRequestReceived processes each request and
 * re-arms the listener, and Stop nulls the listener field before closing it so the callback stops
 * re-arming. GET parameters come from the query string, other methods from the body, both parsed
 * into a NameValueCollection given to the command.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Windows.Forms;
using QuadaRen;
using QuadaRen.AppCommands;
using Text2GoHttp;
using Text2GoServer.Properties;
using Text2GoServer.Resources;

namespace LocalHttpServer {
    //HTTP サーバーのクラス
    class HttpCommandServer {
        private HttpListener listener;
        private byte[] favoriteIconResource;
        private Text2GoLocalServer impl;
        private Dictionary<string, RouteHandler> dirResources = new Dictionary<string, RouteHandler>();

        //コンストラクタ
        internal HttpCommandServer()
            : base() {
            //アイコンの生成
            MemoryStream stream = new MemoryStream();
            Resources.PanelBitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Gif);
            this.favoriteIconResource = stream.ToArray();
        }

        // サーバーの起動
        internal void Start(string pathname) {
            // When HttpListener is unavailable the server never starts; the warning appears once
            // because the setting is cleared and saved before the message box.
            if (!HttpListener.IsSupported) {
                // Win2000 は動作対象外
                if (Text2GoLocalServer.Instance.SettingsUpdater.HttpServerShowWin2000Error) {
                    Text2GoLocalServer.Instance.SettingsUpdater.HttpServerShowWin2000Error = false;
                    Text2GoLocalServer.Instance.SettingsUpdater.apply();
                    MessageBox.Show(LanguageResources.HttpServer_NotSupportWarning, Application.ProductName, MessageBoxButtons.OK);
                    Text2GoLib.EventLogUtilities.logError(Text2GoLib.EventLogSource.SV, LanguageResources.HttpServer_EventLog_NotSupportWarning);
                }
                return;
            }
            this.impl = Text2GoLocalServer.Instance;
            try {
                this.listener = new HttpListener();
                // HttpListener requires the prefix to end with a slash; a malformed prefix or a
                // failure to bind ends in the catch below, which only shows a message.
                this.listener.Prefixes.Add(pathname);
                this.listener.Start();
                this.listener.BeginGetContext(OnRequestReceived, null);
            }
            catch (Exception e) {
                MessageBox.Show(string.Format(LanguageResources.HttpServer_StartErrorWarning, e.Message), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        // サーバーの終了
        internal void Stop() {
            if (this.listener != null) {
                // The field is cleared before Close so a callback racing with Stop sees null and
                // does not call BeginGetContext again.
                HttpListener tmp = this.listener;
                this.listener = null;
                tmp.Close();
            }
        }

        // ディレクトリサーバの追加
        internal void RegisterHandler(RouteHandler dir) {
            // Registering another handler for the same extension replaces the earlier one.
            foreach (string ext in dir.Extensions) this.dirResources[ext] = dir;
        }

        //接続の受け入れ
        public void OnRequestReceived(IAsyncResult ar) {
            //リスナにIAsyncResultを渡して届いていた接続を受け入れる
            if (this.listener == null) { return; }
            // The next BeginGetContext is issued only in the finally below, so requests are
            // processed one after another.
            HttpListenerContext context = this.listener.EndGetContext(ar);
            try {
                processRequest(context);
            }
            catch (Exception e) {
                Text2GoLib.EventLogUtilities.logException(Text2GoLib.EventLogSource.SV, e);
            }
            finally {
                // Stop may have run meanwhile: a stopped server accepts no further request.
                HttpListener current = this.listener;
                if (current != null) current.BeginGetContext(OnRequestReceived, null);
            }
        }

        //接続の処理
        private void processRequest(HttpListenerContext context) {
            //リクエストされたURIを得る
            HttpListenerRequest request = context.Request;
            HttpListenerResponse response = context.Response;
            //パラメータの取得
            string rawdata = string.Empty;
            int i = request.RawUrl.IndexOf('?');
            if (request.HttpMethod == "GET") {
                //GET
                if (i != -1 && i < request.RawUrl.Length - 1 ) {
                    rawdata = request.RawUrl.Substring(i + 1);
                }
            } else {
                //POST or other
                if (request.HasEntityBody) {
                    Stream input = request.InputStream;
                    StreamReader reader = new StreamReader(input, request.ContentEncoding);
                    rawdata = reader.ReadToEnd();
                    input.Close();
                    reader.Close();
                }
            }

            // ハッシュ表形式に解析
            System.Collections.Specialized.NameValueCollection request_query = new System.Collections.Specialized.NameValueCollection();
            if (!string.IsNullOrEmpty(rawdata)) {
                string[] query = rawdata.Split('&');
                for(int j=0; j<query.Length; j++) {
                    int k = query[j].IndexOf('=');
                    // Pairs without = or with an empty name are skipped, and a repeated name keeps
                    // its last value. Example: a=1&b&=x&a=2%203 gives only a = "2 3".
                    if (k > 0 && k < query[j].Length) {
                        request_query[query[j].Substring(0, k)] =
                            HttpUtility.UrlDecode(query[j].Substring(k+1), Encoding.UTF8);
                    }
                }
            }

            //出力ストリームの取得
            response.ContentType = "text/html; charset=UTF-8";
            // Stays zero unless a handler, command or the not-found text sets it.
            response.ContentLength64 = 0;
            Stream stream = response.OutputStream;
            string outputString = null;

            //URIチェック
            string outputSource;
            int qpos = request.RawUrl.IndexOf('?');
            if (qpos != -1) {
                outputSource = request.RawUrl.Substring(0, qpos);
            } else {
                outputSource = request.RawUrl;
            }
            // Routing is case-insensitive: /Data/Logo.PNG?x=1 becomes data/logo.png, extension
            // png, and the handler receives logo.
            outputSource = outputSource.Trim('/');
            outputSource = outputSource.ToLower();
            // Any path ending in favicon.ico, in any folder, gets the same GIF bytes.
            if (outputSource.EndsWith("favicon.ico")) {
                //アイコン
                outputSource = outputSource.Substring(0, outputSource.Length - 10);
                response.ContentType = "image/x-icon";
                response.ContentLength64 = this.favoriteIconResource.Length;
                stream.Write(this.favoriteIconResource, 0, this.favoriteIconResource.Length);
                stream.Close();
                return;
            }

            //出力データの決定
            {
                // Only the last extension counts and the folder is dropped, so equal file names in
                // different folders reach the handler identically.
                string ext = Path.GetExtension(outputSource);
                bool processed = false;
                if (!string.IsNullOrEmpty(ext)) {
                    ext = ext.Substring(1);
                    RouteHandler dirresource;
                    if (this.dirResources.TryGetValue(ext ,out dirresource)) {
                        dirresource.HandleRequest(Path.GetFileNameWithoutExtension(outputSource), ext, context);
                        processed = true;
                    }
                }

                if (!processed) {
                    AppCommandInfo commandInfo = AppCommandRegistry.Instance.GetHttpCommand(outputSource);
                    if (commandInfo != null) {
                        // A command that is not an HttpCommand is ignored, leaving an empty
                        // response.
                        HttpCommand command = commandInfo.CreateCommand(this.impl) as HttpCommand;
                        if (command != null) command.Execute(request_query, context);
                    } else {
                        // outputString is only set here, so the string output below happens only
                        // for unknown paths; the raw URL is HTML-encoded first.
                        outputString = string.Format(LanguageResources.HttpServer_NotFound, HttpUtility.HtmlEncode(request.RawUrl));
                    }

                    //文字列の出力
                    if (!string.IsNullOrEmpty(outputString)) {
                        byte[] output = Encoding.UTF8.GetBytes(outputString);
                        response.ContentLength64 = output.Length;
                        stream.Write(output, 0, output.Length);
                    }
                }
            }

            // Closing the output stream sends the response for handler and command paths; the
            // favicon branch closes its own.
            stream.Close();
        }
    }
}
