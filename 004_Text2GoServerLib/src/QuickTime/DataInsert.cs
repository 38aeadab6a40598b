/*
 * Pairs a byte position with the data to insert there in an atom based on QTAtomContainer. Both
 * are set at construction and are read-only afterwards. The array is stored by reference, so any
 * later change the caller makes to it also shows through Data.
 */
namespace QuickTime
{
    /// <summary>
    /// Allows data insertions into QTAtomContainer based atoms.
    /// </summary>
    public  class DataInsert
    {
        private long position;

        private byte[] data;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DataInsert(long position, byte[] data)
        {
            this.position = position;
            this.data = data;
        }

        public long Position
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return position; }
        }

        public byte[] Data
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return data; }
        }
    }
}
