/*
 * Keeps a book's image entries, each one a pair of an href and a full path with an image that can
 * be loaded on demand. Lookups by href return the first entry whose href matches exactly. Images
 * are loaded only when first requested and are released through UnloadImages, Assign or Dispose.
 * Copying, whether by constructor or Assign, creates new entries from href and path only, so
 * loaded images are never shared between lists. As a MarshalByRefObject with a null lifetime
 * service, an instance can be used across .NET Remoting boundaries without its lease expiring.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using EBook;

namespace EBook
{
    public class ImageEntryList : MarshalByRefObject, IDisposable
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ImageEntryList()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ImageEntryList(ImageEntryList other)
        {
            // Only Href and Fullpath are copied, so the new list starts with no images loaded.
            foreach (ImageEntry imageEntry in other.ImageList)
            {
                imageList.Add(new ImageEntry(imageEntry.Href, imageEntry.Fullpath));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        ~ImageEntryList()
        {
            // Called from the finalizer with false, so no entries are touched. Only the disposed
            // flag is set.
            Dispose(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Assign(ImageEntryList other)
        {
            // The current images are unloaded before the entries are dropped, so their loaded
            // images are released rather than left attached to removed entries. A null argument
            // simply leaves the list empty.
            UnloadImages();
            Clear();
            if (other != null)
            {
                foreach (ImageEntry imageEntry in other.ImageList)
                {
                    imageList.Add(new ImageEntry(imageEntry.Href, imageEntry.Fullpath));
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object InitializeLifetimeService()
        {
            // Returning null gives the remoting object an infinite lifetime, so a remote proxy
            // stays valid for as long as the process keeps the instance alive.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public int Count
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return imageList.Count; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing after the first one, because the flag is checked before
            // any cleanup.
            if (!disposed)
            {
                if (disposing)
                {
                    UnloadImages();
                    imageList.Clear();
                }
            }
            disposed = true;
        }

        /// <summary>
        /// The setter replaces the whole list instance, and every other member then works on the
        /// new list.
        /// </summary>
        public List<ImageEntry> ImageList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return imageList; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { imageList = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnloadImages()
        {
            foreach (ImageEntry imageEntry in imageList)
            {
                imageEntry.UnloadImage();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddImageEntry(ImageEntry entry)
        {
            imageList.Add(entry);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveImageEntryAt(int index)
        {
            imageList.RemoveAt(index);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clear()
        {
            imageList.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetUniqueFilename(string filename)
        {
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(filename);
            string extension = Path.GetExtension(filename);
            // The counter starts at 2, so the first renamed candidate is the second variant. Each
            // rename is rebuilt from the original base name and extension, not from the previous
            // candidate.
            int counter = 2;
            bool found;
            do
            {
                found = false;
                foreach (ImageEntry imageEntry in imageList)
                {
                    // The comparison is an exact, case-sensitive string match against each entry's
                    // href. After every rename the whole list is scanned again, because a
                    // generated name may itself already be taken. For example, with "a.png" and
                    // its first variant both present, the counter is used for 2 and then 3.
                    if (filename == imageEntry.Href)
                    {
                        found = true;
                        filename = string.Format(Strings.PayloadLoader.LoadDecryptedString(70540), fileNameWithoutExtension, counter++, extension);
                        break;
                    }
                }
            }
            while (found);
            return filename;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetImageFullpath(string href)
        {
            int index = FindImageInImageList(href);
            if (index == -1)
            {
                // An unknown href gives an empty string, not null.
                return string.Empty;
            }
            return imageList[index].Fullpath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Image LoadImageFromImageList(string href)
        {
            int index = FindImageInImageList(href);
            if (index == -1)
            {
                return null;
            }
            return LoadImageFromImageList(index);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int FindImageInImageList(string href)
        {
            for (int i = 0; i < imageList.Count; i++)
            {
                if (imageList[i].Href == href)
                {
                    return i;
                }
            }
            return -1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Image LoadImageFromImageList(int index)
        {
            if (index < 0 || index >= imageList.Count)
            {
                return null;
            }
            // The image is loaded lazily on first access and reused after that until UnloadImages
            // releases it.
            if (imageList[index].ImageInstance == null)
            {
                imageList[index].LoadImage();
            }
            return imageList[index].ImageInstance;
        }

        private List<ImageEntry> imageList = new List<ImageEntry>();

        private bool disposed;
    }
}
