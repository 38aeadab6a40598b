namespace QuickTime
{
    /// <summary>
    /// QTMovieDataAtomType
    /// </summary>
    public  class QTMovieDataAtomType : QTAtomType
    {
        /// <summary>
        /// QTMovieDataAtomType
        /// </summary>
        public const string Id = "mdat";

        /// <summary>
        /// default constructor
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public QTMovieDataAtomType() : base(Strings.PayloadLoader.LoadDecryptedString(64784), false)
        { }

        /// <summary>
        /// Creates a QTMovieDataAtom
        /// </summary>
        /// <param name="header">header</param>
        /// <param name="parent">parent</param>
        /// <returns>QTMovieDataAtom</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override QTAtom Create(QTAtomHdr header, QTAtom parent)
        { return new QTMovieDataAtom(header, parent); }
    }
}
