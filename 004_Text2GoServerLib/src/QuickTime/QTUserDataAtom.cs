/*
 * Registers the udta four-character code as an atom type whose Create builds a QTUserDataAtom that
 * adds nothing beyond QTAtom.
 */
namespace QuickTime
{
    public class QTUserDataAtomType : QTAtomType
    {
        public const string Id = "udta";

        public QTUserDataAtomType() : base(Id, true)
        {
        }

        public override QTAtom Create(QTAtomHdr header, QTAtom parent)
        {
            return new QTUserDataAtom(header, parent);
        }
    }

    public class QTUserDataAtom : QTAtom
    {
        public QTUserDataAtom(QTAtomHdr header, QTAtom parent) : base(header, parent)
        {
        }
    }
}
