/*
 * Describes one image in an e-book: its href inside the book, the path of its file on disk, a
 * numeric id and an optionally loaded Image. Loading, unloading, renaming and JPEG re-saving keep
 * the in-memory image and the stored path in step. The image is released before a move because an
 * Image loaded from a file keeps that file open. Equality and hashing use only the href. The entry
 * derives from MarshalByRefObject, and its lease never expires, so remote clients keep a live
 * reference.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml.Serialization;
using System.Runtime.Remoting;
using Text2GoLib;
using System.Runtime.CompilerServices;

namespace EBook
{
	public class ImageEntry : MarshalByRefObject, IDisposable
	{
		/// <summary>
		/// Shared counter starting at 1, used only by the constructor that takes an image, which
		/// the two-argument one also calls. The parameterless constructor leaves Id at 0 until it
		/// is set.
		/// </summary>
		private static int currentIndex = 1;

		private string _FullPath;
		private string _Href;
		private int _Id;
		private Image _Image;
		private bool disposed = false;

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public ImageEntry()
		{
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public ImageEntry(string href, string fullpath)
			: this(href, fullpath, null)
		{
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public ImageEntry(string href, string fullpath, Image image)
		{
			_Href = href;
			_FullPath = fullpath;
			_Image = image;
			_Id = currentIndex++;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		~ImageEntry()
		{
			Dispose(false);
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public Image LoadImage()
		{
			try
			{
				// Any load failure is ignored. The previous value of _Image, possibly null, is
				// then returned.
				Image loaded = Image.FromFile(_FullPath);
				UnloadImage();
				_Image = loaded;
			}
			catch (Exception)
			{
			}

			return _Image;
		}
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void RenameImageFile(string newfilename)
		{
			// free up the image to allow renaming
			UnloadImage();
			
			// If the move fails, the old path is kept. The image stays unloaded either way until
			// LoadImage is called again.
			if (FileUtilities.moveFile(Fullpath, newfilename))
				_FullPath = newfilename;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void DeleteImageFile()
		{
			UnloadImage();
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void SaveImageAsJPG(string newfilename)
		{
			try
			{
				// With no loaded image this throws, and the exception is logged. The path only
				// changes after a successful save.
				_Image.Save(newfilename, ImageFormat.Jpeg);
				_FullPath = newfilename;
			}
			catch(Exception exc)
			{
				EventLogUtilities.logException(EventLogSource.GENERAL, exc);
			}
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public override object InitializeLifetimeService()
		{
			//Return null so the object lives throughout the appdomain
			return null;
		}
        
		#region IDisposable Members
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		protected virtual void Dispose(bool disposing)
		{
			// When called from the finalizer (disposing false), _Image is left alone, since it may
			// already have been finalized.
			if(!this.disposed)
			{
				// If disposing equals true, dispose all managed 
				// and unmanaged resources.
				if(disposing)
				{
					UnloadImage();
				}
			}

			disposed = true;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void UnloadImage()
		{
			if (_Image != null)
			{
				_Image.Dispose();
				_Image = null;
			}
		}
        
		public string Fullpath
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get { return _FullPath; }
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			set { _FullPath = value; }
		}

		[XmlIgnore]
		public string Filename
		{
			// Takes the last segment of the href, for example images/cover.png gives cover.png.
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get { return Path.GetFileName(_Href); }
		}

		public string Href
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get { return _Href; }
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			set { _Href = value; }
		}

		public int Id
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get { return _Id; }
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			set { _Id = value; }
		}

		[XmlIgnore]
		public Image ImageInstance
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get { return _Image; }
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			set { _Image = value; }
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public override bool Equals(object obj)
		{
			ImageEntry entry = obj as ImageEntry;
			// Compares hrefs by exact, case-sensitive value, which matches GetHashCode. A null
			// href makes GetHashCode throw.
			if (entry != null)
				return entry.Href == this.Href;
			return false;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			return _Href;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public override int GetHashCode()
		{
			return _Href.GetHashCode();
		}
	}
}
