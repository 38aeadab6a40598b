/*
 * Static helpers for identity conversions, zero-fill right shifts on int and long, reading a
 * stream or text reader into a byte array with -1 marking end of input, UTF-8 conversion,
 * BinaryFormatter serialization over a stream, and writing an exception's stack trace to a writer.
 * Each method stands alone and keeps no state.
 */
using System;
using System.Management;
using System.Runtime.Remoting.Channels.Ipc;
using Microsoft.Win32.SafeHandles;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;



namespace IoUtilities
{
	static class CoreHelpers
	{
		#region Operators
		public static long PassThroughLong(long value) { return value; }
		public static ulong PassThroughULong(ulong value) { return value; }
		public static float PassThroughFloat(float value) { return value; }
		public static double PassThroughDouble(double value) { return value; }
		#endregion
		#region Added definitions of shift-right with zero fill operator
		/// <summary>
		/// For a negative number, the arithmetic shift fills the top with sign bits, and adding 2
		/// &lt;&lt; ~bits clears them. With bits 1, ~bits is -2, which is masked to 30, so 2
		/// &lt;&lt; 30 wraps to 0x80000000; -8 &gt;&gt; 1 is 0xFFFFFFFC, and the sum is 0x7FFFFFFC.
		/// With bits 0 the added term is 2 &lt;&lt; 31, which is 0.
		/// </summary>
		public static int UnsignedShiftRightInt(int number, int bits)
		{
			if (number >= 0)
				return number >> bits;
			else
				return (number >> bits) +
				 (2 << ~bits);
		}
		public static int UnsignedShiftRightIntByLong(int number, long bits)
		{
			return UnsignedShiftRightInt(number, (int)bits);
		}
		/// <summary>
		/// This uses the same correction as the int version, but the shift count is masked to six
		/// bits, so 2L &lt;&lt; ~bits gives the term that clears the 64-bit sign fill.
		/// </summary>
		public static long UnsignedShiftRightLong(long number, int bits)
		{
			if (number >= 0)
				return number >> bits;
			else
				return (number >> bits) +
				 (2L << ~bits);
		}
		public static long UnsignedShiftRightLongByLong(long number, long bits)
		{
			return UnsignedShiftRightLong(number, (int)bits);
		}
		#endregion
		#region Stream handling helpers
		/// <summary>
		/// Reads into a scratch buffer of the target's length at the same offset, then copies only
		/// the bytes read. Returns 0 for an empty target and -1 when Read returns 0.
		/// </summary>
		public static int ReadStreamIntoBytes(Stream sourceStream,
			byte[] target, int start, int count)
		{
			if (target.Length == 0)
				return 0;

			byte[] receiver = new byte[target.Length];

			int bytesRead = sourceStream.Read(receiver, start, count);
			if (bytesRead == 0)
				return -1;

			for (int i = start; i < (start + bytesRead); ++i)
				target[i] = receiver[i];

			return bytesRead;
		}

		public static int ReadTextIntoBytes(TextReader sourceTextReader,
			byte[] target, int start,
				int count)
		{

			if (target.Length == 0)
				return 0;

			char[] charArray = new char[target.Length];

			int bytesRead = sourceTextReader.Read(charArray, start, count);
			if (bytesRead == 0)
				return -1;

			// Each char is narrowed to its low 8 bits, so characters above U+00FF lose their high
			// byte.
			for (int i = start; i < (start + bytesRead); ++i)
				target[i] = (byte)charArray[i];

			return bytesRead;
		}

		public static byte[] GetUtf8Bytes(string text)
		{
			return Encoding.UTF8.GetBytes(text);
		}

		public static char[] GetUtf8Chars(byte[] bytes)
		{
			return Encoding.UTF8.GetChars(bytes);
		}
		#endregion

		#region Serialization helpers
		public static void SerializeToStream(Stream stream, object objectToSend)
		{
			BinaryFormatter formatter = new BinaryFormatter();

			formatter.Serialize(stream, objectToSend);
		}

		public static void SerializeToWriter(BinaryWriter binaryWriter, object objectToSend)
		{
			BinaryFormatter formatter = new BinaryFormatter();

			formatter.Serialize(binaryWriter.BaseStream, objectToSend);
		}

		public static object DeserializeFromReader(BinaryReader binaryReader)
		{
			BinaryFormatter formatter = new BinaryFormatter();

			return formatter.Deserialize(binaryReader.BaseStream);
		}
		#endregion

		#region Exception helpers
		public static void WriteStackTrace(Exception exception,
			TextWriter writer)
		{
			writer.Write(exception.StackTrace);
			writer.Flush();
		}
		#endregion

	}
}
