/*
 * Registers the sample size atom type under its four-character code and builds a QTSampleSizeAtom
 * from each parsed header, attached to its parent.
 */
namespace QuickTime
{
	/// <summary>
	/// AtomType information for the sample size atom
	/// </summary>
	public class QTSampleSizeAtomType : QTAtomType
	{
		/// <summary>
		/// The same code is passed to the base constructor; keep the two literals equal.
		/// </summary>
		public const string Id = "stsz"; 

		/// <summary>
		/// Constructs the QTSampleSizeAtomType.
		/// </summary>
		public QTSampleSizeAtomType() : base("stsz", false) { }
 
		/// <summary>
		/// Creates a sample size QTAtom given the header.
		/// </summary>
		/// <param name="header">The header for the new atom.</param>
		/// <param name="parent">the parent of this atom.</param>
		public override QTAtom Create(QTAtomHdr header, QTAtom parent ) { return new QTSampleSizeAtom(header, parent ); }
	}
} 
