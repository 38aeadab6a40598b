using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Text2GoServerLib;
using Text2GoServerLib.TextTransform;
using EBook;
using ChilkatDotNet2;
using Text2GoLib;

namespace Text2GoServerLib
{
    ///<summary>
    /// Contains information about the document
    ///</summary>
    public class Text2GoDocHeader
    {
        ///<value>Indicates the destination of the finished product</value>
        public Text2GoLib.Text2GoDocState CurrentState;

        // General settings
        ///<value>Title of the document</value>
        public string Title;
        ///<value>Path to a graphic file stored with the document and embedded in the iPod product</value>
         public string ArtworkFilename;
        ///<value>Path to a website that should be associated with this document as part of the iPod product</value>
        public string LocationUrl;
        ///<value>Name of the website specified in the LocationUrl attribute</value>
        public string LocationName;
        ///<value>Author of the document</value>
        public string Author;
        ///<value>Playlist that the product will be assigned to</value>
        public string PlayList;
        ///<value>Genre of the Document (used in playlist filtering in the iPod and iTunes)</value>
        public string Genre;
        ///<value>Identifier for the job/document throughout the Text2Go transformation process</value>
        public int Id;

        ///<value>Settings for the speech synthesizer</value>
        public VoiceSettings Voice;

        ///<value>Playlist that the product will be assigned to in iTunes</value>
        public PlayList TargetPlayList;

        // HTML locators
        ///<value>Temporary working copy of the original text (MP3s only)</value>
        public string AudioMp3Filename;

        ///<value>List of images that are associated with the document and should be included in the
        /// resulting product</value>
        public ImageEntryList ImageList = new ImageEntryList();
    }
}
