/*
 * Represents one track reference entry: a 32-bit type code followed by a list of 32-bit track ids,
 * preceded on disk by a 32-bit total length. Read parses that layout from a QTReader and Write
 * emits it to a QTWriter. The length is never stored; it is always recomputed from the current
 * number of ids.
 */
using System.Collections.Generic;
using System.Text;

using System.Runtime.CompilerServices;

namespace QuickTime
{
public class QTTrackReference
{
    private uint            type;
    private List<uint>      trackIds = new List<uint>();
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public QTTrackReference(uint typeId, List<uint> trackIds)
    {
        this.type     = typeId;
        // Keeps the caller's list object itself, so later changes made through TrackIds or by the
        // caller change Length and what Write emits.
        this.trackIds = trackIds;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static QTTrackReference Read(QTReader reader)
    {
        uint        length = reader.ReadUInt32();
        uint        type   = reader.ReadUInt32();
        // Example: a length of 16 leaves 8 bytes of payload, which gives 2 track ids.
        uint        count  = (length - 8) / 4; // length and type fields take 8 bytes
        List<uint>  trackIds = new List<uint>((int)count);
        
        // read track ids
        for (int i = 0; i < count; i++)
        {
            trackIds.Add(reader.ReadUInt32());
        }
        
        // create track reference item
        return new QTTrackReference(type, trackIds);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Write(QTWriter writer)
    {
        // Length is derived from trackIds.Count, so the written size always matches the ids that
        // follow; for example, 3 ids give 20.
        writer.WriteUInt32(Length);
        writer.WriteUInt32(type);
        
        foreach (uint trackId in trackIds) {
            writer.WriteUInt32(trackId);
        }
    }

    #region Properties
    public uint TypeId
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return type; }
    }

    public List<uint> TrackIds
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return trackIds; }
    }
    
    public uint Length
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return (uint)(8 + trackIds.Count * 4); }
    }
    #endregion

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string ToString()
    {
        var sb = new StringBuilder();
        
        sb.AppendFormat("type: {0};", QTAtomType.TypeToString(type));
        
        foreach (uint trackId in trackIds) {
            sb.AppendFormat(" id: {0};", trackId);
        }
        
        return sb.ToString();
    }
}
}
