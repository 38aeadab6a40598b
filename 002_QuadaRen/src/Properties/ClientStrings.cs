/*
 * Typed access to the strings of the transform list control (Res.LangRes) and of the transform
 * collection dialog and register command (AppRes), read from Properties/Resources.resx; and the
 * captions of the status dialog's play button (CommonClientConstants).
 */
namespace Text2Go.Common
{
    internal static class Res
    {
        internal static class LangRes
        {
            internal static string SelectedText2GoType { get { return QuadaRen.Properties.Resources.GetText("SelectedText2GoType"); } }
            internal static string Transformeshint { get { return QuadaRen.Properties.Resources.GetText("Transformeshint"); } }
            internal static string EdittransformWords { get { return QuadaRen.Properties.Resources.GetText("EdittransformWords"); } }
            internal static string ViewtransformWords { get { return QuadaRen.Properties.Resources.GetText("ViewtransformWords"); } }
            internal static string DeleteTransformTypeMessage { get { return QuadaRen.Properties.Resources.GetText("DeleteTransformTypeMessage"); } }
            internal static string EntryWording { get { return QuadaRen.Properties.Resources.GetText("EntryWording"); } }
            internal static string EntriesWording { get { return QuadaRen.Properties.Resources.GetText("EntriesWording"); } }
        }
    }
}

namespace QuadaRen
{
    internal static class AppRes
    {
        internal static string TextActionRegister { get { return Properties.Resources.GetText("TextActionRegister"); } }
        internal static string TextActionRegisterToolTip { get { return Properties.Resources.GetText("TextActionRegisterToolTip"); } }
        internal static string EditCollection_Title { get { return Properties.Resources.GetText("EditCollection_Title"); } }
        internal static string EditCollection_NewTransformCollection { get { return Properties.Resources.GetText("EditCollection_NewTransformCollection"); } }
        internal static string EditCollection_EditTransformCollection { get { return Properties.Resources.GetText("EditCollection_EditTransformCollection"); } }
        internal static string EditCollection_CollectionInfo { get { return Properties.Resources.GetText("EditCollection_CollectionInfo"); } }
        internal static string Btn_Cancel { get { return Properties.Resources.GetText("Btn_Cancel"); } }
        internal static string Btn_Close { get { return Properties.Resources.GetText("Btn_Close"); } }
        internal static string CollectionRename_MessageText { get { return Properties.Resources.GetText("CollectionRename_MessageText"); } }
        internal static string CollectionRename_MessageHeader { get { return Properties.Resources.GetText("CollectionRename_MessageHeader"); } }
    }

    public static class CommonClientConstants
    {
        public const string PLAY_BUTTON_TITLE = "Play";
        public const string STOP_BUTTON_TITLE = "Stop";
    }
}
