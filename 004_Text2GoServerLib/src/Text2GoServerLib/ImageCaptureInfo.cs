/*
 * One web page queued for capture as artwork: the document it belongs to, the page, the size the
 * artwork is scaled to, how far the capture has got and, once it is done, the saved image.
 */
using System.Drawing;

namespace Text2GoServerLib
{
    public enum ImageCaptureState
    {
        Pending,
        InProgress,
        Complete
    }

    public class ImageCaptureInfo
    {
        public int documentId;
        public string url;
        public Size artworkCanvasSize;
        public ImageCaptureState state = ImageCaptureState.Pending;
        public string outputImagePath;

        public ImageCaptureInfo(int documentId, string url, int artworkWidth, int artworkHeight)
        {
            this.documentId = documentId;
            this.url = url;
            this.artworkCanvasSize = new Size(artworkWidth, artworkHeight);
        }
    }

    public static class Constants
    {
        /// <summary>
        /// Written into the hidden browser when a page fails or after it is captured, so nothing
        /// of the last page stays loaded.
        /// </summary>
        public const string kStandardErrorPageContent =
            "<html><body style=\"background-color:white\"></body></html>";
    }
}
