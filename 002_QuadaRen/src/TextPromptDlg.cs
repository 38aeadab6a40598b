/*
 * The plain one-line prompt that OpenURLDlg, NewPlayListDlg and RegisterLicenseDlg share: a label,
 * a text box and OK and Cancel buttons. OK stays disabled while the box holds only white space;
 * Enter presses OK and Escape presses Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QuadaRen
{
    public class TextPromptDlg : Form
    {
        protected readonly Label Prompt = new Label();
        protected readonly TextBox Input = new TextBox();
        protected readonly Button OkButton = new Button();
        protected readonly Button CancelBtn = new Button();

        public TextPromptDlg(string title, string prompt)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(384, 100);

            Prompt.Text = prompt;
            Prompt.SetBounds(12, 12, 360, 18);
            Input.SetBounds(12, 34, 360, 20);
            Input.TextChanged += delegate { OkButton.Enabled = Input.Text.Trim().Length > 0; };

            OkButton.Text = "OK";
            OkButton.DialogResult = DialogResult.OK;
            OkButton.Enabled = false;
            OkButton.SetBounds(216, 66, 75, 23);
            CancelBtn.Text = "Cancel";
            CancelBtn.DialogResult = DialogResult.Cancel;
            CancelBtn.SetBounds(297, 66, 75, 23);

            Controls.AddRange(new Control[] { Prompt, Input, OkButton, CancelBtn });
            AcceptButton = OkButton;
            CancelButton = CancelBtn;
        }
    }
}
