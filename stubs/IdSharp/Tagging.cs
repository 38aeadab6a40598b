// Stand-in for IdSharp.Tagging (ID3v2 tags): the tag that TrackExporter writes hands on to the NuGet package TagLibSharp; the frame types the copied IdSharp files name are plain.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using IdSharp.Tagging.ID3v2.Frames;
using IdSharp.Tagging.ID3v2.Frames.Items;

namespace IdSharp.Tagging.ID3v2
{
    public enum ID3v2TagVersion { ID3v22, ID3v23, ID3v24 }

    public enum EncodingType : byte { ISO88591 = 0, Unicode = 1, UTF16BE = 2, UTF8 = 3 }

    public class TagReadingInfo { }

    public interface IID3v2
    {
        string Title { get; set; }
        string Album { get; set; }
        string Genre { get; set; }
        string Artist { get; set; }
        string PublisherUrl { get; set; }
        BindingList<IComments> CommentsList { get; }
        BindingList<IAttachedPicture> PictureList { get; }
        void Save(string path);
    }

    /// <summary>An ID3v2 tag of an MP3 file, read and written through TagLibSharp.</summary>
    public class ID3v2 : IID3v2
    {
        private readonly BindingList<IComments> comments = new BindingList<IComments> { AllowNew = true };
        private readonly BindingList<IAttachedPicture> pictures = new BindingList<IAttachedPicture> { AllowNew = true };

        public ID3v2()
        {
            comments.AddingNew += (s, e) => e.NewObject = new CommentsFrame();
            pictures.AddingNew += (s, e) => e.NewObject = new AttachedPictureFrame();
        }

        /// <summary>Reads the tag the file holds; the file is MP3 whatever its extension.</summary>
        public ID3v2(string path) : this()
        {
            using (TagLib.File file = TagLib.File.Create(path, "taglib/mp3", TagLib.ReadStyle.None))
            {
                TagLib.Id3v2.Tag tag = (TagLib.Id3v2.Tag)file.GetTag(TagLib.TagTypes.Id3v2, true);
                Title = tag.Title;
                Album = tag.Album;
                Genre = tag.JoinedGenres;
                Artist = tag.JoinedPerformers;
                TagLib.Id3v2.UrlLinkFrame url = TagLib.Id3v2.UrlLinkFrame.Get(tag, "WPUB", false);
                PublisherUrl = url != null ? url.ToString() : null;
                foreach (TagLib.Id3v2.CommentsFrame c in tag.GetFrames<TagLib.Id3v2.CommentsFrame>())
                    comments.AddNew().Value = c.Text;
                foreach (TagLib.IPicture p in tag.Pictures)
                    pictures.AddNew().Picture = Image.FromStream(new MemoryStream(p.Data.Data));
            }
        }

        public string Title { get; set; }
        public string Album { get; set; }
        public string Genre { get; set; }
        public string Artist { get; set; }
        public string PublisherUrl { get; set; }
        public BindingList<IComments> CommentsList { get { return comments; } }
        public BindingList<IAttachedPicture> PictureList { get { return pictures; } }

        /// <summary>Replaces the file's ID3v2 tag with this one.</summary>
        public void Save(string path)
        {
            using (TagLib.File file = TagLib.File.Create(path, "taglib/mp3", TagLib.ReadStyle.None))
            {
                TagLib.Id3v2.Tag tag = (TagLib.Id3v2.Tag)file.GetTag(TagLib.TagTypes.Id3v2, true);
                tag.Clear();
                tag.Title = Title;
                tag.Album = Album;
                tag.Genres = string.IsNullOrEmpty(Genre) ? new string[0] : new[] { Genre };
                tag.Performers = string.IsNullOrEmpty(Artist) ? new string[0] : new[] { Artist };
                if (!string.IsNullOrEmpty(PublisherUrl))
                    TagLib.Id3v2.UrlLinkFrame.Get(tag, "WPUB", true).Text = new[] { PublisherUrl };
                // Each comment is written in English ("eng") with an empty description in this
                // stub, whereas IdSharp's own comment frames carry their own language code and
                // description.
                foreach (IComments c in comments)
                    tag.AddFrame(new TagLib.Id3v2.CommentsFrame(string.Empty, "eng") { Text = c.Value ?? string.Empty });
                // Each picture is re-encoded as a PNG front cover with an empty description in
                // this stub, whereas IdSharp's own picture frames keep their own picture type,
                // description and MIME type.
                tag.Pictures = pictures.Where(p => p.Picture != null).Select(p => (TagLib.IPicture)ToPicture(p)).ToArray();
                file.Save();
            }
        }

        private static TagLib.Picture ToPicture(IAttachedPicture p)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                p.Picture.Save(ms, ImageFormat.Png);
                return new TagLib.Picture(new TagLib.ByteVector(ms.ToArray())) { MimeType = "image/png", Type = TagLib.PictureType.FrontCover, Description = string.Empty };
            }
        }
    }
}

namespace IdSharp.Tagging.ID3v2.Frames
{
    public interface ITextEncoding
    {
        EncodingType TextEncoding { get; set; }
    }

    public interface IFrameHeader { }

    public interface IFrame { }

    public interface IComments
    {
        string Value { get; set; }
    }

    public interface IAttachedPicture : ITextEncoding
    {
        Image Picture { get; set; }
    }

    public class CommentsFrame : IComments
    {
        public string Value { get; set; }
    }

    public class AttachedPictureFrame : IAttachedPicture
    {
        public EncodingType TextEncoding { get; set; }
        public Image Picture { get; set; }
    }

    public interface IInvolvedPersonList { }

    public interface ICommercial { }

    public class CommercialInfoFrame : ICommercial { }

    public interface ITXXXFrame { }

    public class TxxxFrame : ITXXXFrame { }
}

namespace IdSharp.Tagging.ID3v2.Frames.Items
{
    public interface IInvolvedPerson
    {
        string Involvement { get; set; }
        string Name { get; set; }
    }

    public class InvolvedPerson : IInvolvedPerson
    {
        public string Involvement { get; set; }
        public string Name { get; set; }
    }

    public class InvolvedPersonCollection : BindingList<IInvolvedPerson>
    {
        public InvolvedPersonCollection() { AllowNew = true; }

        protected override object AddNewCore()
        {
            IInvolvedPerson person = new InvolvedPerson();
            Add(person);
            return person;
        }
    }
}

namespace IdSharp.Tagging.Interfaces
{
    public interface IPriceInformation { }
}

namespace IdSharp.Tagging.ID3v1
{
    // The copied frame files import this namespace; nothing in them uses a type from it.
    internal static class ID3v1Namespace { }
}

namespace IdSharp.Tagging.APEv2
{
    public interface IAPEv2 { }
}
