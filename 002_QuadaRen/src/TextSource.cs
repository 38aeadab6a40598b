/*
 * Reads the Windows clipboard through static properties. Text returns the plain text trimmed, Url
 * parses the first line of that text as an address, and IsTextAvailable only checks whether text
 * is present. Every clipboard failure is swallowed, so callers get an empty string or false rather
 * than an exception.
 */
using System;
using System.Windows.Forms;

namespace QuadaRen
{
    public class TextSource
    {
    
        public static String Text
        {
            get
            {
                String text = String.Empty;
                try
                {
                    IDataObject data = Clipboard.GetDataObject();
                    if (data != null && data.GetDataPresent(DataFormats.Text))
                    {

                        text = (String)data.GetData(DataFormats.Text);
                        // Trimming means clipboard text made only of whitespace comes back empty.
                        text = text.Trim();
                    }
                }
                catch 
                {
                }


                return text;
            }
        }

    

        public static String Url
        {
            get
            {
                String url = String.Empty;
                if (IsTextAvailable)
                {
                    String[] text = Text.Split(new Char[] { '\n' }, 2);
                    if (text.Length >= 1)
                    {
                        try
                        {
                            // A first line that is not an absolute URI, including an empty one,
                            // throws here and leaves url empty.
                            Uri uri = new Uri(text[0]);
                            url = uri.ToString();
                        }
                        catch (Exception)
                        {

                        }
                    }
                }


                return url;
            }
        }

        public static bool IsTextAvailable
        {
            get
            {
                try
                {
                    IDataObject data = Clipboard.GetDataObject();
                    return data != null && data.GetDataPresent(DataFormats.Text);
                }
                catch
                {
                }


                return false;
            }
        }
    }
}
