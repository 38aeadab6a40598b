/*
 * The server's events that carry more than EventArgs: asking a client to bring an open dialog to
 * the front, and passing a command on to the Explorer helper.
 */
using System;

namespace Text2GoLib
{
    public delegate void MoveDialogToFrontHandler(object sender, MoveDialogToFrontEventArgs e);

    public delegate void ExplorerCommandHandler(object sender, ExplorerCommandEventArgs e);

    [Serializable]
    public class MoveDialogToFrontEventArgs : EventArgs
    {
        private string dialogName;

        public MoveDialogToFrontEventArgs(string dialogName)
        {
            this.dialogName = dialogName;
        }

        public string DialogName
        {
            get { return dialogName; }
        }
    }
}
