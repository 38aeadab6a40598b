/*
 * Registers the 'moov' atom type, whose Create factory builds a QTMovieAtom, and lets a movie atom
 * insert a new track after its existing tracks.
 */
namespace QuickTime
{
	public class QTMovieAtomType : QTAtomType
	{
		public const string Id = "moov";

		public QTMovieAtomType() : base("moov", true)
		{
			//must contain track atoms
		}

		public override QTAtom Create(QTAtomHdr header, QTAtom parent)
		{
			return new QTMovieAtom(header, parent);
		}
	}

	public class QTMovieAtom : QTAtom
	{
		public QTMovieAtom(QTAtomHdr header, QTAtom parent) : base(header, parent)
		{
		}

		/// <summary>
		/// adds <paramref name="track"/>
		/// after the last track
		/// </summary>
		public void AddTrack(QTTrackAtom track)
		{
			// If no child has type 'trak', this stays 0 and the track goes in at index 1, after
			// the first child.
			int lastTrackIx = 0;
			for (int ix = 0; ix < this.Children.Count; ix++)
				if (this.Children[ix].Header.TypeId == QTAtomType.StringToType("trak"))
					lastTrackIx = ix;

			InsertChild(lastTrackIx + 1, track);
		}
	}
}
