/*
 * Converts images to OLE picture objects for COM callers by reflecting into
 * AxHost.GetIPictureDispFromPicture, a non-public static helper that Windows Forms uses itself.
 */
using System;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace IdSharp.ComInterop.Utils
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("8698B0BF-63DB-4314-9E5E-6E7B0A7D03CF")]
    [ComVisible(true)]
    public class PictureUtils : IPictureUtils
    {
        public object GetIPictureDispFromByteArray(byte[] image)
        {
            MethodInfo mi = typeof(AxHost).GetMethod("GetIPictureDispFromPicture", BindingFlags.NonPublic | BindingFlags.Static);
            // The memory stream is left open because GDI+ needs the source stream for as long as
            // an image created from it exists.
            using (Image picture = Image.FromStream(new MemoryStream(image)))
            {
                return mi.Invoke(null, new object[] { picture });
            }
        }

        public object GetIPictureDispFromImage(System.Drawing.Image image)
        {
            MethodInfo mi = typeof(AxHost).GetMethod("GetIPictureDispFromPicture", BindingFlags.NonPublic | BindingFlags.Static);
            return mi.Invoke(null, new object[] { image });
        }
    }
}
