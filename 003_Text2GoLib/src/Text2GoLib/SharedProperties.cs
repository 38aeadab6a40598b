/*
 * The program's icon, read from the Text2Go.ico embedded in this assembly; the form and tray
 * icons of the client take it from here. The icon is a blank placeholder.
 */
using System.Drawing;

namespace Text2GoLib
{
    public static class SharedProperties
    {
        /// <summary>
        /// A new Icon on every read, so a caller that disposes its copy leaves the others intact.
        /// </summary>
        public static Icon Text2Go
        {
            get
            {
                using (System.IO.Stream stream = typeof(SharedProperties).Assembly.GetManifestResourceStream("Text2GoLib.Text2Go.ico"))
                    return new Icon(stream);
            }
        }
    }
}
