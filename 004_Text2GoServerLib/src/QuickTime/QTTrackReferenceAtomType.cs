/*
 * Maps the "tref" atom type to QTTrackReferenceAtom: Create wraps each parsed header and its
 * parent atom in a new instance.
 */
using System.Runtime.CompilerServices;

namespace QuickTime
{
public class QTTrackReferenceAtomType : QTAtomType
{
    public const string Id = "tref";

    [MethodImpl(MethodImplOptions.NoInlining)]
    public QTTrackReferenceAtomType() : base("tref", false)
    {
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override QTAtom Create(QTAtomHdr header, QTAtom parent)
    {
        return new QTTrackReferenceAtom(header, parent);
    }
}
}
