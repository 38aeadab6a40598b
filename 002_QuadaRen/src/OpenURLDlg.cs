/*
 * Asks for the address of a web page or file that the server should load; Url is what the user
 * typed, without surrounding white space.
 */
namespace QuadaRen
{
    public class OpenURLDlg : TextPromptDlg
    {
        public OpenURLDlg()
            : base("Open URL", "Address of the page or file to open:")
        {
        }

        public string Url
        {
            get { return Input.Text.Trim(); }
            set { Input.Text = value; }
        }
    }
}
