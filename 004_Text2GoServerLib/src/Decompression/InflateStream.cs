/*
 * Holds one stream's input and output buffers, offsets, remaining counts, running totals and
 * checksum, and hands this shared state to one of two optional engines: a BlockState created by
 * Inflate and a WindowState created by InitializeWindow. Every other public call forwards to an
 * engine method and returns its code, or returns StreamError (-2) when that engine is absent. So
 * Inflate or InflateDefault must come before Resume, Flush, SetDictionary and End, and
 * InitializeWindow must come before the window calls. End and EndWindow clear their engine after
 * forwarding, so later calls get -2. The internal helpers ReadInput and FlushPendingOutput move
 * bytes in and out while keeping offsets, remaining counts and totals in step.
 */
using System;

namespace Decompression
{

    internal sealed class InflateStream
    {
		
		internal Checksums.Adler32 checksumCalculator = new Checksums.Adler32();
		
		private const int MaxWindowBits = 15;

		/* Returned when no state has been initialized */
		private const int StreamError = -2;

		public byte[] InputBuffer; /* the buffer read from */
		public int InputOffset;   /* offset to data processed */
		public int InputAvailable;   /* number of bytes available */
		public long TotalIn; /* total data processed */

		public byte[] OutputBuffer; /* output buffer */
		public int OutputOffset;   /* offset of first byte in output buffer */
		public int OutputAvailable;   /* space left in output buffer */
		public long TotalOut; /* total bytes of output written */

		public String Message; /* the error message for the most recent error */

		internal int flushMode;
		internal WindowState windowState = null;
		internal BlockState blockState = null;
		/// <summary>
		/// This running checksum is updated by ReadInput only while windowState.Y7P18XLAuh is 0;
		/// otherwise it keeps its value.
		/// </summary>
		public long Checksum;
		
		private static readonly int DefaultWindowBits = 15;
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int InflateDefault()
		{
			return Inflate(DefaultWindowBits);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int Inflate(int windowBits)
		{
			// Always builds a fresh BlockState, dropping any earlier one, then returns the code
			// from LaYf5GTOj; InflateDefault passes 15 as the argument.
			blockState = new BlockState();
			return blockState.LaYf5GTOj(this, windowBits);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int Resume(int flush)
		{
			if (blockState == null)
				return StreamError;
			return (blockState.gq(this, flush));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int End()
		{

			if (blockState == null)
				return StreamError;

			// The return code is taken before blockState is cleared, so the caller still receives
			// the engine's result, while any later call returns StreamError.
			int ret = blockState.BYDIcspax(this);
			blockState = null;
			return ret;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int Flush()
		{
			if (blockState != null)
			{
				return blockState.HM8HRPBXi(this);
			}
			return StreamError;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int SetDictionary(byte[] dictionary, int length)
		{
			if (blockState == null)
				return StreamError;
			return blockState.U69ne57R3(this, dictionary, length);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int InitializeWindowDefault(int compressionLevel)
		{
			return InitializeWindow(compressionLevel, MaxWindowBits);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int InitializeWindow(int compressionLevel, int windowBits)
		{

			// Like Inflate, this replaces any existing WindowState; InitializeWindowDefault passes
			// MaxWindowBits, which is 15, as the second argument.
			windowState = new WindowState();
			return windowState.H7J26C1rn(this, compressionLevel, windowBits);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int ProcessWindow(int flush)
		{
			if (windowState != null)
			{
				return windowState.aMsRdD23T(this, flush);
			}
			else
				return StreamError;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int EndWindow()
		{
			if (windowState != null)
			{
				int ret = windowState.gA989xcn1();
				windowState = null;
				return ret;
			}
			else
				return StreamError;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int ProcessWindowBlock(int compressionLevel, int strategy)
		{

			if (windowState != null)
			{
				return windowState.XL34kIVp8(this, compressionLevel, strategy);
			}
			else
				return StreamError;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int SetWindowDictionary(byte[] dictionary, int length)
		{
			if (windowState != null)
			{
				return windowState.mUOWZTIUR(this, dictionary, length);
			}
			else
				return StreamError;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void FlushPendingOutput()
		{
			// Copies as many pending bytes as fit, with n set to the smaller of eop1Ka58SO and
			// OutputAvailable. For example, 100 pending bytes with 40 free copies 40 and leaves 60
			// for the next call. windowState must be non-null here, because it is dereferenced
			// without a check.
			int n = windowState.eop1Ka58SO;
			if (n > OutputAvailable)
				n = OutputAvailable;
			
			// Zero means nothing is pending or the output buffer is full, and returning early
			// leaves all counters unchanged.
			if (n == 0)
				return;

			if ((windowState.QUh12dKVPM.Length <= windowState.lm) || (OutputBuffer.Length <= OutputOffset) || (windowState.QUh12dKVPM.Length < (windowState.lm + n)) || (OutputBuffer.Length < (OutputOffset + n)))
			{
				Console.Out.WriteLine(windowState.QUh12dKVPM.Length + Strings.PayloadLoader.LoadDecryptedString(78648) + windowState.lm + Strings.PayloadLoader.LoadDecryptedString(78656) + OutputBuffer.Length + Strings.PayloadLoader.LoadDecryptedString(78664) + OutputOffset + Strings.PayloadLoader.LoadDecryptedString(78672) + n);
				Console.Out.WriteLine(Strings.PayloadLoader.LoadDecryptedString(78680) + OutputAvailable);
			}
			Array.Copy(windowState.QUh12dKVPM, windowState.lm, OutputBuffer, OutputOffset, n);
			// The output offset, the total and the free space move by n together, and lm advances
			// so that the next call resumes after the bytes just copied.
			OutputOffset += n;
			windowState.lm += n;
			TotalOut += n;
			OutputAvailable -= n;
			windowState.eop1Ka58SO -= n;
			// Once nothing is pending, lm returns to 0, so the next pending bytes are copied from
			// the start of QUh12dKVPM.
			if (windowState.eop1Ka58SO == 0)
			{
				windowState.lm = 0;
			}

		}

		/// <summary>
		/// Reads a block of data from the input buffer.
		/// 
		/// param buf output buffer
		/// param off offset in buffer to begin writing
		/// param len the number of bytes to read
		/// 
		/// returns	number of bytes actually read
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal int ReadInput(byte[] buf, int off, int len)
		{
			// n is the smaller of InputAvailable and len; for example, 10 available with len 4
			// copies 4 and leaves 6. When n is 0 the method returns at once with nothing changed.
			int n = InputAvailable;
			if (n > len)
				n = len;
			if (n == 0)
				return 0;

			InputAvailable -= n;
			// The checksum is computed before InputOffset advances, so it covers exactly the n
			// bytes copied next. windowState must be non-null, because this test dereferences it.
			if (windowState.Y7P18XLAuh == 0)
			{
				Checksum = Checksums.Adler32.UpdateAdler32(Checksum, InputBuffer, InputOffset, n);
			}
			Array.Copy(InputBuffer, InputOffset, buf, off, n);
			InputOffset += n;
			TotalIn += n;
			return n;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ReleaseBuffers()
		{
			// Drops the buffer and message references; blockState and windowState are not cleared
			// here.
			InputBuffer = null;
			OutputBuffer = null;
			Message = null;
			checksumCalculator = null;
		}
    }
}
