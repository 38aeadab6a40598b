/*
 * Maps atom type codes, stored as uint, to the type objects that handle them. The constructor
 * registers every known type, and lookups by four-character string or by numeric code return null
 * for unknown types. A shared instance is created the first time Instance is read.
 */
using System.Collections.Generic;

namespace QuickTime
{
	public class QTAtomTypeRegistry
	{
		#region Private Members

		/// <summary>
		/// Created on first access to Instance and reused after that.
		/// </summary>
		private static QTAtomTypeRegistry msInstance;
		//no point in  case-insensitive, since its box type is all case sensitive for QT
		private Dictionary<uint, QTAtomType> mRegistry = new Dictionary<uint, QTAtomType>();

		#endregion

		#region Public Properties
		
		public static QTAtomTypeRegistry Instance
		{
			get
			{
				if (msInstance == null)
					msInstance = new QTAtomTypeRegistry();
				return msInstance;
			} 
		}

		#endregion

		#region Constructors

		/// <summary>
		/// The constructor is public, so separate registries can be built, and each registers the
		/// full set. Every entry is keyed by that type's AtomType.
		/// </summary>
		public QTAtomTypeRegistry()
		{
			register(new QTRootAtomType());
			register(new QTFileTypeAtomType());
			register(new QTChunkOffsetAtomType());
			register(new QTChunkOffset64AtomType());
			register(new QTSampleSizeAtomType());
			register(new QTSampleDescriptionAtomType());
			register(new QTTimeToSampleAtomType());
			register(new QTSampleToChunkAtomType());
			register(new QTSampleTableAtomType());
			register(new QTTrackAtomType());
			register(new QTMediaHeaderAtomType());
			register(new QTTrackHeaderAtomType());
			register(new QTTrackReferenceAtomType());
			register(new QTEditAtomType());
			register(new QTEditListAtomType());
			register(new QTHandlerReferenceAtomType());
			register(new QTBaseMediaInfoAtomType());
			register(new QTTextMediaInfoAtomType());
			register(new QTDataReferenceAtomType());
			register(new QTMovieAtomType());
			register(new QTMovieHeaderAtomType());
			register(new QTMediaAtomType());
			register(new QTMediaDataAtomType());
			register(new QTMediaInformationAtomType());
			register(new QTBaseMediaInfoHeaderAtomType());
			register(new QTDataInformationAtomType());
			register(new QTMovieDataAtomType());
			register(new QTUserDataAtomType());
			register(new QTMetaDataAtomType());
			register(new QTMetaDataListAtomType());
			register(new QTITunesNormAtomType());
			register(new QTVideoInfoHeaderAtomType());
		}

		#endregion

		#region Public Methods

		public QTAtomType GetAtom(string atomType)
		{
			// The string is converted by QTAtomType.StringToType into the same uint key the
			// registry stores.
			return GetAtom(QTAtomType.StringToType(atomType));
		}
		
		public QTAtomType GetAtom(uint atomType)
		{
			// TryGetValue leaves atom null when the code is absent, so an unknown type returns
			// null instead of throwing.
			QTAtomType atom = null;
			mRegistry.TryGetValue(atomType, out atom);
			return atom;
		}

		#endregion

		#region Private Methods

		private void register(QTAtomType type)
		{
			// Assigning through the indexer means a second type with the same code replaces the
			// first instead of throwing as Add would.
			mRegistry[type.AtomType] = type;
		}

		#endregion
	}
}
