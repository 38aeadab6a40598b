/*
 * Takes a licence key and hands it to the server's RegisterLicense. The dialog closes with OK only
 * when the server accepts the key; a refused key leaves it open with a note, so the user can try
 * another or cancel.
 */
using System;
using System.Windows.Forms;

namespace QuadaRen
{
    public class RegisterLicenseDlg : TextPromptDlg
    {
        private readonly Text2GoLocalServer mServer;

        public RegisterLicenseDlg(Text2GoLocalServer server)
            : base("Register Text2Go", "Licence key:")
        {
            mServer = server;
            OkButton.Text = "Register";
            OkButton.DialogResult = DialogResult.None;
            OkButton.Click += onRegisterClick;
        }

        private void onRegisterClick(object sender, EventArgs e)
        {
            if (mServer.RegisterLicense(Input.Text.Trim()))
            {
                DialogResult = DialogResult.OK;
                return;
            }
            Prompt.Text = "The key was not accepted. Licence key:";
            Input.SelectAll();
            Input.Focus();
        }
    }
}
