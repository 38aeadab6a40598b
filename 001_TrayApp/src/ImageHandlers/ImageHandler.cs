/*
 * Serves images held in SharedProperties for requests whose extension is png, jpg, gif or ico,
 * looking the image up by the file name without extension. A name ending in -disabled is served as
 * a greyed copy of the named image, built once and cached.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Windows.Forms;
using QuadaRen;
using Text2GoHttp;

namespace ImageHandlers {
    // HTTP サーバー (data: ディレクトリ用)
    class ImageHandler : RouteHandler {
        private System.Collections.Generic.Dictionary<string, Image> disabledImages = new System.Collections.Generic.Dictionary<string, Image>();

        // コンストラクタ
        internal ImageHandler()
            : base("data") {

            this.Extensions.Add("png");
            this.Extensions.Add("jpg");
            this.Extensions.Add("gif");
            this.Extensions.Add("ico");

        }

        //リクエスト処理
        internal override void HandleRequest(string filename, string ext, HttpListenerContext context) {
            // 出力バッファ
            Image img = null;
            // Example: logo-disabled.png arrives as filename logo-disabled and ext png; the suffix
            // is stripped to look up logo.
            if (filename.EndsWith("-disabled")) {
                filename = filename.Substring(0, filename.Length - ("-disabled".Length));
                if (this.disabledImages.TryGetValue(filename, out img) == false) {
                    Image s_image = SharedProperties.GetObject(filename) as Image;
                    if (s_image != null) {
                        Image temp = s_image.Clone() as Image;
                        using (Graphics g = Graphics.FromImage(temp)) {
                            // The clone keeps the source size; it is cleared to transparent so
                            // only the greyed drawing remains.
                            g.Clear(System.Drawing.Color.Transparent);
                            ControlPaint.DrawImageDisabled(g, s_image, 0, 0, Color.White);
                            this.disabledImages[filename] = temp;
                            img = temp;
                        }
                    }
                }
            } else {
                img = SharedProperties.GetObject(filename) as Image;
            }
            // Unknown names get a 404 with no body.
            if (img == null) {
                context.Response.StatusCode = 404;
                return;
            }
            MemoryStream stream = new MemoryStream();
            // The image is re-encoded in the format matching the requested extension, so a stored
            // PNG asked for as .jpg is sent as JPEG; the content type repeats the extension as
            // given.
            img.Save(stream, this.toImageFormat(ext));
            byte[] buff = stream.ToArray();
            context.Response.ContentType = string.Format("image/{0}", ext);
            context.Response.ContentLength64 = buff.Length;
            context.Response.OutputStream.Write(buff, 0, buff.Length);
        }

        private ImageFormat toImageFormat(string ext) {
            switch (ext.ToLower()) {
                case "jpg":
                case "jpeg":
                    return ImageFormat.Jpeg;
                case "gif":
                    return ImageFormat.Gif;
                case "ico":
                    return ImageFormat.Icon;
                case "png":
                    return ImageFormat.Png;
                default:
                    // Extensions without a case are encoded as BMP.
                    return ImageFormat.Bmp;
            }
        }
    }
}
