/*
 * Reverses the byte order of 16-, 32- and 64-bit unsigned values, so big-endian values read from
 * the stream can be used on a little-endian machine and written back the same way.
 */
using System;

namespace QuickTime
{
	/// <summary>
	/// Convert from one endianness to another.
	/// </summary>
	public class EndianConverter
    {

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static ulong ConvertUInt64(ulong value)
		{
			return ((value & 0xFF) << 56) |
			       ((value & 0xFF00) << 40) |
			       ((value & 0xFF0000) << 24) |
			       ((value & 0xFF000000) << 8) |
			       ((value & 0xFF00000000) >> 8) |
			       ((value & 0xFF0000000000) >> 24) |
			       ((value & 0xFF000000000000) >> 40) |
			       ((value & 0xFF00000000000000) >> 56);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static uint ConvertUInt32(uint value)
		{
			// Each byte is masked and shifted to its mirror position; e.g. 0x11223344 becomes
			// 0x44332211.
			return ((value & 0xFF) << 24) |
			       ((value & 0xFF00) << 8) |
			       ((value & 0xFF0000) >> 8) |
			       ((value & 0xFF000000) >> 24);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static ushort ConvertUInt16(ushort value)
		{
			return (ushort)(((value & 0xFF) << 8) |
			                ((value & 0xFF00) >> 8));
		}
	}

}
