/*
 * Holds the contributor list, looks up entries by id, and passes the whole object through
 * XmlSerializer, so Load reads the format that Save writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace Text2GoServerLib.TextTransform.Sharing
{
	public class Contributors
	{
		private List<Contributor> _ContributorList = new List<Contributor>();

		public Contributors() {
		}

		/// <summary>
		/// The list of Contributors
		/// </summary>
		public List<Contributor> ContributorList
		{
			get { return _ContributorList; }
			set { _ContributorList = value; }
		}

		/// <summary>
		/// Gets a contributor by id.
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public Contributor GetContributorById(string id)
		{
			// This is a linear scan with ordinal comparison; the first match wins and null means
			// none.
			foreach (Contributor item in _ContributorList)
			{
				if (item.Id == id)
					return item;
			}

			return null;
		}

		/// <summary>
		/// Loads a Contributors object from the contributors.xml.
		/// </summary>
		/// <param name="contributorsPathname"></param>
		/// <returns></returns>
		static public Contributors Load(string contributorsPathname)
		{

			XmlSerializer ser = new XmlSerializer(typeof(Contributors));
			XmlTextReader reader = new XmlTextReader(contributorsPathname);
			// With no resolver, external DTDs and entities named in the file are not fetched.
			reader.XmlResolver = null;
			// XML that does not match the Contributors shape throws InvalidOperationException.
			Contributors photoUploaderStore;
			try
			{
				photoUploaderStore = ser.Deserialize(reader) as Contributors;
			}
			finally
			{
				reader.Close();
			}
			return photoUploaderStore;
		}

		/// <summary>
		/// Saves a Contributors object to the specified pathname.
		/// 
		/// Note:  The directory will be created if it doesn't already exists.
		/// </summary>
		/// <param name="pathname">The pathname that will be used to save the contributors data.</param>
		/// <returns>Returns true if successful, otherwise false.</returns>
		public bool Save(string pathname)
		{
			String contributorsDir = Path.GetDirectoryName(pathname);
			// GetDirectoryName gives an empty string for a bare file name, so saving into the
			// current directory skips creation.
			if (!String.IsNullOrEmpty(contributorsDir) && !Directory.Exists(contributorsDir))
			{
				Directory.CreateDirectory(Path.GetDirectoryName(pathname));
			}
			XmlSerializer ser = new XmlSerializer(typeof(Contributors));

			// StreamWriter creates the file or overwrites an existing one.
			using (TextWriter writer = new StreamWriter(pathname))
			{
				ser.Serialize(writer, this);
				writer.Close();
			}
			// The method only returns true; directory or write failures surface as exceptions.
			return true;

		}


	}
}
