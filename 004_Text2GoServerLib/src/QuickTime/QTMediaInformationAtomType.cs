/*
 * Defines the media information atom type, passing QTAtomType a string from Strings.PayloadLoader
 * and the flag true.
 */
namespace QuickTime {
    public class QTMediaInformationAtomType : QTAtomType {
        public const string Id = "minf";

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public QTMediaInformationAtomType()
            : base(Strings.PayloadLoader.LoadDecryptedString(30756), true) { }
    }
}
