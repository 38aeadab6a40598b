/*
 * Builds the browser helper's context menu as markup from resource templates and returns it in the
 * HTTP response. Execute first stores the request's context text, title and source, then fills
 * placeholders. It inserts a document-type submenu, and it comments out the text-selection,
 * current-document and speech sections, each with a Disabled label, when their state is missing.
 * Last, it sets the pause/resume item's label and check states from the server's speaking state.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Security;
using Text2GoLib;
using QuadaRen;
using QuadaRen.AppCommands;
using QuadaRen.HttpCmds;
using Text2GoLocalServerTypes;

using QuadaRen.Properties;

namespace QuadaRen.AppCommands
{
    public class GetMenuCommandInfo : AppCommandInfo
    {
        public GetMenuCommandInfo()
            : base(AppCommandId.GetMenu, "Get Menu", "Get Menu create by Text2Go",null,false)
            {

            }
        public override AppCommand CreateCommand(Text2GoLocalServer server)
        {
            return new GetMenuCommand(this, server);
        }
    }

    public class GetMenuCommand : HttpCommand
    {
        public GetMenuCommand(AppCommandInfo cmdInfo, Text2GoLocalServer server)
            : base(cmdInfo, server)
        {
        }


        public override void Execute(NameValueCollection parameters, HttpListenerContext context)
        {
            // Clearing first leaves the buffer holding only this request's context text, which
            // later decides textAvailable.
            TextBuffer.Instance.Clear();
            TextBuffer.Instance.Add(parameters["context"], 1, 1);
            SaveTitleParameter(parameters);
            SaveSourceParameter(parameters);
            
            //check document language to identify whether it is pdf file
            string lang = parameters["DocLang"];
            bool isPdfDoc = false;
            string pdfDocMenu = QuadaRen.Properties.Resources.pdf;
            if (!string.IsNullOrEmpty(lang))
            {
                pdfDocMenu = QuadaRen.Properties.Resources.pdf1;
                // Case-insensitive suffix test: "ABC.PDF" matches and "html" does not. On no match
                // the markers below become <!-- and -->, which comments the item out.
                isPdfDoc = lang.ToLower().EndsWith("pdf") || lang.ToLower().EndsWith("epub");
                pdfDocMenu = pdfDocMenu.Replace("[#startpdfmenuitem#]",isPdfDoc ? string.Empty:"<!--");
                pdfDocMenu = pdfDocMenu.Replace("[#endpdfmenuitem#]",isPdfDoc ? string.Empty:"-->");
                // Escaping keeps characters such as < or & in DocLang from breaking the markup.
                pdfDocMenu = pdfDocMenu.Replace("[#DocLang#]", isPdfDoc ? SecurityElement.Escape(lang) : string.Empty);
            }

            string menu = QuadaRen.Properties.Resources.main_menu;
            menu = menu.Replace("[#pdf_menu#]", pdfDocMenu);


            bool textAvailable = !string.IsNullOrEmpty(TextBuffer.Instance.Text);
            // text selection menu disabled when no text available 
            string textSelectionMenuDisabled = !textAvailable ? "<!--<staticText>Disabled</staticText>" :string.Empty;
            menu = menu.Replace("[#textselectionmenu#]", textSelectionMenuDisabled);

            string textSelectionMenuEnabled = !textAvailable ? "-->" : string.Empty;
            menu = menu.Replace("[#endtextselectionmenu#]", textSelectionMenuEnabled);

            // current document menu disabled when no current document
            bool isCurrentDoc = Server.IsCurrentDocPresent;
            // Uses the same start/end pairing, keyed to whether the server has a current document.
            string startCurDocMenuDisabled = !isCurrentDoc ? "<!--<staticText>Disabled</staticText>" :string.Empty;
            menu = menu.Replace("[#startcurrentdocmenu#]", startCurDocMenuDisabled);

            string endCurDocMenuDisabled = isCurrentDoc ? String.Empty :"-->";
            menu = menu.Replace("[#endcurrentdocmenu#]", endCurDocMenuDisabled);

            // speech menu items disabled when not speaking
            bool isSpeaking = Server.IsSpeaking;
            bool isPaused = Server.IsPaused;

            // Speech items use the same pairing and are enabled only while IsSpeaking is true.
            // IsPaused alone does not enable them.
            string startSpeakMenu = !isSpeaking ? "<!--<staticText>Disabled</staticText>" :string.Empty;
            menu = menu.Replace("[#startspeakmenuitem#]", startSpeakMenu);

            string endSpeakMenu = isSpeaking ?String.Empty : "-->";
            menu = menu.Replace("[#endspeakmenuitem#]", endSpeakMenu);

            // speech notifier menu item: text, check state and next state
            // according to the speaking state
            string speechNotifierMenu = "Resume";
            string speechNotifierMenuSelect = "unchecked";
            string speechNotifierMenuSelectNext = textAvailable ? "checked" : "unchecked";
            // There are three cases. Not speaking gives Resume, unchecked, with next checked only
            // if text is available. Speaking and paused gives the Resume shortcut label,
            // unchecked, next checked. Speaking and not paused gives Pause, checked, next
            // unchecked.
            if (isSpeaking)
            {
                speechNotifierMenu = isPaused ? "Resume (Shift + Win + F6)" : "Pause (Shift + Win + F6)";
                speechNotifierMenuSelect = isPaused ? "unchecked" : "checked";
                speechNotifierMenuSelectNext = isPaused ? "checked" : "unchecked";
            }

            menu = menu.Replace("[#speechnotifiermenuselect#]", speechNotifierMenuSelect);
            menu = menu.Replace("[#speechnotifiermenuselectnext#]", speechNotifierMenuSelectNext);
            menu = menu.Replace("[#speechnotifiermenu#]", speechNotifierMenu);


            OutputString(context.Response, menu);
        }

    }

}
