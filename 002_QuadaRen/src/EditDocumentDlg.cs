/*
 * Shows a document's title and text for reading and editing. Convert (OK) writes any change back
 * to the document and saves it through the server's updateDocument. The dialog then converts the
 * document itself: the current document through convertCurrentDoc, any other through
 * convertExistingDoc. A queued e-book (isEBook) is converted by the caller, which calls
 * ConvertCurrentEBookDoc on OK and CancelCurrentEBookDoc otherwise. A document split into chapters
 * shows only its current chapter, read-only, because setting Text would replace the chapters.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Text2GoLib;
using Text2GoServerLib;

namespace QuadaRen
{
    public class EditDocumentDlg : Form
    {
        private readonly Text2GoLocalServer mServer;
        private readonly Text2GoDoc mDoc;
        private readonly bool mIsEBook;
        private readonly TextBox txtTitle = new TextBox();
        private readonly TextBox txtText = new TextBox();
        // What the boxes showed at first, as the boxes hold it, so an untouched box counts as
        // unchanged even where the box rewrites line ends.
        private readonly string mShownTitle;
        private readonly string mShownText;

        public EditDocumentDlg(Text2GoLocalServer server, Text2GoDoc doc, bool isEBook)
        {
            mServer = server;
            mDoc = doc;
            mIsEBook = isEBook;

            Text = isEBook ? "Preview E-Book" : "View/Edit Text";
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(600, 440);
            MinimumSize = new Size(320, 240);

            Label lblTitle = new Label();
            lblTitle.Text = "Title:";
            lblTitle.SetBounds(12, 15, 50, 18);
            txtTitle.SetBounds(64, 12, 524, 20);
            txtTitle.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txtTitle.Text = doc.Title;
            mShownTitle = txtTitle.Text;

            txtText.Multiline = true;
            txtText.ScrollBars = ScrollBars.Both;
            txtText.AcceptsReturn = true;
            txtText.SetBounds(12, 42, 576, 350);
            txtText.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            txtText.Text = doc.Text;
            mShownText = txtText.Text;
            txtText.ReadOnly = doc.ChapterCount > 0;

            Button btnConvert = new Button();
            btnConvert.Text = "Convert";
            btnConvert.SetBounds(432, 405, 75, 23);
            btnConvert.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnConvert.Click += onConvertClick;
            Button btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.SetBounds(513, 405, 75, 23);
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            Controls.AddRange(new Control[] { lblTitle, txtTitle, txtText, btnConvert, btnCancel });
            CancelButton = btnCancel;
        }

        private void onConvertClick(object sender, EventArgs e)
        {
            bool changed = false;
            if (txtTitle.Text != mShownTitle)
            {
                mDoc.Title = txtTitle.Text;
                changed = true;
            }
            if (!txtText.ReadOnly && txtText.Text != mShownText)
            {
                mDoc.Text = txtText.Text;
                changed = true;
            }
            if (changed)
                mServer.updateDocument(mDoc, UpdateDocumentComponents.AllComponents);

            if (!mIsEBook)
            {
                if (ReferenceEquals(mDoc, mServer.CurrentDoc))
                    mServer.convertCurrentDoc();
                else
                    mServer.convertExistingDoc(mDoc);
            }
            DialogResult = DialogResult.OK;
        }
    }
}
