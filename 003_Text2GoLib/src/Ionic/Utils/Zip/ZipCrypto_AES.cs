using System.Security.Cryptography;
using MOXIkNeQ6psLpbeySU;

namespace Ionic.Utils.Zip
{
    /// <summary>
    ///   A concrete subclass for AES Encryption, which adds WinZip AES specifics.
    /// </summary>
    public class ZipCrypto_AES : ll4W9KYN4UxfcX5hcH
    {
        private RijndaelManaged _cipher;

        // WinZip specifies a salt value in the ZipEntry, a PasswordVerificationCode,
        // and a MAC appended after the encrypted data.

        private void CreateCipher()
        {
            _cipher = new RijndaelManaged();
            _cipher.KeySize = ZipConstants.AesKeySize; // or 256
            _cipher.BlockSize = ZipConstants.AesBlockSize;
            _cipher.Mode = CipherMode.CBC;
            _cipher.Padding = PaddingMode.PKCS7;
        }

        public void InitCipher(string PassPhrase)
        {
            CreateCipher();

            byte[] passphraseBytes = ZipSupport.ZipHelper.StringToByteArray(PassPhrase);
            byte[] key = new byte[16];
            int len = key.Length;
            if (len > passphraseBytes.Length) len = passphraseBytes.Length;
            System.Array.Copy(passphraseBytes, key, len);
            _cipher.Key = key;
        }

        public byte[] EncryptMessage(byte[] plainText, out byte[] iv)
        {
            _cipher.GenerateIV(); // the cipher will have a new IV
            iv = _cipher.IV; // must remember this for later
            ICryptoTransform xfrm = _cipher.CreateEncryptor();
            return xfrm.TransformFinalBlock(plainText, 0, plainText.Length);
        }

        public byte[] DecryptMessage(byte[] cipherText, byte[] iv)
        {
            _cipher.IV = iv;
            ICryptoTransform xfrm = _cipher.CreateDecryptor();
            return xfrm.TransformFinalBlock(cipherText, 0, cipherText.Length);
        }

        #region Strong Encryption Information, for Version 2 format Zip Files

        /// <summary>
        /// Builds the strong encryption information block.
        /// </summary>
        /// <returns>An encoded block of data.</returns>
        public byte[] GetStrongEncryptionBlock()
        {
            // see appnote.txt for the documentation for this information block
            byte[] block = new byte[8];
            int i = 0;
            block[i++] = 0x17;
            block[i++] = 0;
            short algId = 0x17;
            block[i++] = (byte) (algId & 0xff);
            block[i++] = (byte) ((algId & 0xff00) >> 8);
            block[i++] = 0x10;
            block[i++] = 0x66;
            short bitlen = 0x100;
            block[i++] = (byte) (bitlen & 0xff);
            block[i++] = (byte) ((bitlen & 0xff00) >> 8);
            return block;
        }

        #endregion // Strong Encryption Information, for Version 2 format Zip Files
    }
}
