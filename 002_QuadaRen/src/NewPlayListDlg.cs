/*
 * Asks for the name of a new playlist of the given kind; the caller creates the playlist from
 * PlayListName when the dialog returns OK.
 */
using Text2GoLib;

namespace QuadaRen
{
    public class NewPlayListDlg : TextPromptDlg
    {
        public NewPlayListDlg(PlayListType listType)
            : base("New Playlist", (listType & PlayListType.TextOnlyListMask) != 0
                                   ? "Name of the new text playlist:" : "Name of the new playlist:")
        {
        }

        public string PlayListName
        {
            get { return Input.Text.Trim(); }
        }
    }
}
