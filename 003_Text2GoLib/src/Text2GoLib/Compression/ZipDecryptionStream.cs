using System;
using System.IO;
using System.Security.Cryptography;

using Ionic.Utils.Zip;

namespace Text2GoLib.Compression
{
    internal class ZipDecryptionStream : Stream
    {
        private ZipCrypto _crypto;
        private Stream _baseStream;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ZipDecryptionStream(System.IO.Stream baseStream, ZipCrypto crypto)
        {
            _crypto = crypto;
            _baseStream = baseStream;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int Read(byte[] buffer, int offset, int count)
        {
            byte[] encrypted = new byte[count];
            int bytesRead = _baseStream.Read(encrypted, 0, count);
            byte[] decrypted = _crypto.DecryptMessage(encrypted, bytesRead);
            for (int index = 0; index < bytesRead; index++)
                buffer[offset+index] = decrypted[index];
            return bytesRead;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public override bool CanRead { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return true; } }

        public override bool CanSeek { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return false; } }

        public override bool CanWrite { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return false; } }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Flush()
        {
            throw new NotSupportedException();
        }

        public override long Length { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { throw new NotSupportedException(); } }

        public override long Position { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { throw new NotSupportedException(); } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { throw new NotSupportedException(); } }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }
    }


}
