/*
 * Implements RSA with PKCS#1 v1.5 padding on LargeInteger arithmetic, holding the key in the
 * fields n, e, d and the CRT values, which are stored and exported but not used in the arithmetic.
 * Keys arrive through ImportParameters, or through FromXmlString, which hands an XML reader to
 * LicenseCrypto.ReadRSAKeyXml. When Encrypt, signing or an export finds n still null,
 * EnsureKeyPair generates a fresh pair with the platform RSA provider and imports it. Encrypt
 * builds a type 2 block and raises it to e, and Decrypt raises to d and strips the padding.
 * Signing builds a type 1 block around a SHA-1 digest and raises it to d, and verification raises
 * the signature to e and checks every byte of that block.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Xml;
using Strings;

namespace Infralution.Licensing
{

    /// <summary>
    /// RSA provider supporting PKCS#1 v1.5 encryption and SHA-1 signatures.
    /// </summary>
    public class RSACryptoServiceProvider : AsymmetricAlgorithm   {
    
        #region Private Member Variables

        /// <summary>
        /// modulus n
        /// </summary>
        LargeInteger n;

        /// <summary>
        /// exponent e
        /// </summary>
        LargeInteger e;

        /// <summary>
        /// prime factor p 
        /// </summary>
        LargeInteger p;

        /// <summary>
        /// prime factor q 
        /// </summary>
        LargeInteger q;

        /// <summary>
        /// dp is d mod ( p - 1 )
        /// </summary>
        LargeInteger dp;

        /// <summary>
        /// dq is d mod ( q - 1 )
        /// </summary>
        LargeInteger dq;

        /// <summary>
        /// qInv is q^-1 mod p
        /// </summary>
        LargeInteger qInv;

        /// <summary>
        /// private exponent d
        /// </summary>
        LargeInteger d;

        /// <summary>
        /// key size in bytes 
        /// </summary>
        private int keySize;

        // OID's for hashing algorithms
        private const int SHA_1 = 1;
        private const int SHA256 = 2;

        /// <summary>
        /// ASN.1 encoded SHA hash algorithm identifier
        /// </summary>
        /// <remarks>
        /// plus expected hash length
        /// </remarks>
        private static byte[] SHAIdentifier = new byte[]{
		    0x30, 0x21, // SEQUENCE {
		    0x30, 0x09, // SEQUENCE {
		    0x06, 0x05, // OBJECT IDENTIFIER 
		    0x2B, 0x0E, 0x03, 0x02, 0x1A, // 1.3.14.3.2.26 (SHA-1)
		    0x05, 0x00, // NULL 
		    0x04, 0x14	// OCTET STRING(20 byte)
		    };

        /// <summary>
        /// expected hash length
        /// </summary>
        private const int EXPECTED_HASH_LENGTH = 20;

        #endregion

        #region Constructor Methods

        /// <summary>
        /// Public constructor - targets an RSACryptoServiceProvider
        /// </summary>
        /// <param name="dwKeySize">Key size</param>
        public RSACryptoServiceProvider(int dwKeySize)   {
            // Converts the size from bits to bytes, and integer division drops any remainder, so
            // the check below rejects sizes that are not a multiple of 8; for example 1020 gives
            // keySize 127, and 127 * 8 = 1016 differs from 1020, so it throws.
            keySize = dwKeySize / 8;
            if (keySize * 8 != dwKeySize)  {
                throw new ArgumentException(PayloadLoader.LoadDecryptedString(70564));
            }
        }

        /// <summary>
        /// Public constructor - the CSP parameters are ignored
        /// </summary>
        /// <param name="dwKeySize">Key size</param>
        /// <param name="parameters">CSP parameters</param>
        public RSACryptoServiceProvider(int dwKeySize, CspParameters parameters) : this(dwKeySize)   {
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Import RSA parameters
        /// </summary>
        /// <param name="parameters">The parameter set to load into the instance</param>
        public void ImportParameters(RSAParameters parameters)   {
            // Modulus and exponent are required, while each private value may be null for a
            // public-only key; d then stays null, so DecryptValue, and with it Decrypt and
            // signing, throws instead of generating a key.
            n = new LargeInteger(parameters.Modulus);
            e = new LargeInteger(parameters.Exponent);
            p = parameters.P != null ? new LargeInteger(parameters.P) : null;
            q = parameters.P != null ? new LargeInteger(parameters.Q) : null;
            dp = parameters.DP != null ? new LargeInteger(parameters.DP) : null;
            dq = parameters.DQ != null ? new LargeInteger(parameters.DQ) : null;
            qInv = parameters.InverseQ != null ? new LargeInteger(parameters.InverseQ) : null;
            d = parameters.D != null ? new LargeInteger(parameters.D) : null;
        }
        
        /// <summary>
        /// Export RSA parameters
        /// </summary>
        /// <param name="includePrivateParameters">include private parameters</param>
        /// <returns>RSA parameters</returns>
        public RSAParameters ExportParameters(bool includePrivateParameters)  {        
            // With no key loaded, a new random pair is generated first, so exporting from a fresh
            // instance returns that generated key rather than failing.
            if (n == null) {
                EnsureKeyPair();
            }
            RSAParameters rsaParameters = new RSAParameters();
            rsaParameters.Modulus = n.getBytes();
            rsaParameters.Exponent = e.getBytes();
            // The private values are read without null checks, so this branch needs a key that was
            // generated here or imported with all its private parts.
            if (includePrivateParameters) {
                rsaParameters.P = p.getBytes();
                rsaParameters.Q = q.getBytes();
                rsaParameters.DP = dp.getBytes();
                rsaParameters.DQ = dq.getBytes();
                rsaParameters.InverseQ = qInv.getBytes();
                rsaParameters.D = d.getBytes();
            }
            return rsaParameters;
        }

        /// <summary>
        /// Sets the <see cref="RSACryptoServiceProvider" /> object to the key contained in the specified XML string.
        /// </summary>
        /// <param name="xmlString">The XML string containing the key to import. </param>
        public override void FromXmlString(string xmlString)  {
            // The string is parsed as an XML element fragment, and LicenseCrypto.ReadRSAKeyXml
            // fills this instance from the reader.
            using (XmlTextReader xmlReader = new XmlTextReader(xmlString, XmlNodeType.Element, null) ) {
                LicenseCrypto.ReadRSAKeyXml(this, xmlReader, PayloadLoader.LoadDecryptedString(70634));
            }
        }

        /// <summary>
        /// Creates and returns an XML string representation of the current <see cref="RSACryptoServiceProvider" /> object.
        /// </summary>
        /// <param name="includePrivateParameters">true to include a public and private RSA key; otherwise, false to include only the public key. </param>
        /// <returns>A string containing the XML representation of the current <see cref="RSACryptoServiceProvider" /> object.</returns>
        public override string ToXmlString(bool includePrivateParameters)     {
            // As with ExportParameters, an instance without a key generates one before it is
            // written out.
            if (n == null) {
                EnsureKeyPair();
            }
            
            // The inner using ends before ToString, so the XML writer has flushed all of its
            // output into the StringWriter by the time it is read.
            using (StringWriter streamWriter = new StringWriter()) {
                using (XmlTextWriter xmlWriter = new XmlTextWriter(streamWriter))   {
                    LicenseCrypto.WriteRSAKeyXml(this, xmlWriter, PayloadLoader.LoadDecryptedString(70660), includePrivateParameters);
                }
                return streamWriter.ToString();
            }
        }

        /// <summary>
        /// Encrypt the given data.
        /// </summary>
        /// <param name="rgb">Data to encrypt.</param>
        /// <param name="fOAEP">Optimal Asymmetric Encryption Padding (OAEP)</param>
        /// <returns>Encrypted data.</returns>
        public byte[] Encrypt(byte[] rgb, bool fOAEP)  {
            // Only PKCS#1 v1.5 padding is implemented, so asking for OAEP always throws.
            if (fOAEP) {
                throw new ArgumentException(PayloadLoader.LoadDecryptedString(70686), PayloadLoader.LoadDecryptedString(70742));
            }
        
            if (n == null) {
                EnsureKeyPair();
            }
        
            // The block is 00 02, then padLength nonzero random bytes, then 00, then the data, so
            // padLength is keySize minus the data length minus those 3 fixed bytes, and at least
            // 11 are required; with a 128-byte key, 114 bytes of data fit (128 - 114 - 3 = 11) and
            // 115 bytes throw.
            int padLength = keySize - rgb.Length - 3;
            if (padLength < 11)  {
                throw new CryptographicException(PayloadLoader.LoadDecryptedString(70756));
            }
        
            byte[] rgbOut = new byte[keySize];
            rgbOut[0] = 0;
            rgbOut[1] = 2;

            byte[] randomBytes = new byte[padLength];
            RNGCryptoServiceProvider rngRandom = new RNGCryptoServiceProvider();
            rngRandom.GetBytes(randomBytes);

            // Decrypt treats the first zero after the header as the separator, so any zero inside
            // the padding is replaced with a value based on its position; i % 255 + 1 always lies
            // in 1..255.
            for (int i = 0; i < padLength; i++)   {
                if (randomBytes[i] == 0)  {
                    randomBytes[i] = (byte)(i % 255 + 1);
                }
            }

            Array.Copy(randomBytes, 0, rgbOut, 2, padLength);
        
            rgbOut[2 + padLength] = 0;
            // keySize - rgb.Length equals 3 + padLength, the index just after the separator, so
            // the data fills the block up to its last byte.
            Array.Copy(rgb, 0, rgbOut, keySize - rgb.Length, rgb.Length);
            return EncryptValue(rgbOut);
        }


        /// <summary>
        /// Decrypt the given data.
        /// </summary>
        /// <param name="rgb">Data to decrypt.</param>
        /// <param name="fOAEP">Optimal Asymmetric Encryption Padding (OAEP)</param>
        /// <returns>Decrypted data.</returns>
        /// <exception cref="System.Security.Cryptography.CryptographicException" />
        public byte[] Decrypt(byte[] rgb, bool fOAEP)  {
            if (fOAEP) {
                throw new ArgumentException(PayloadLoader.LoadDecryptedString(70798));
            }
        
            // DecryptValue checks the length and range and returns a keySize-byte block padded
            // with leading zeros, so the leading 00 byte is still present for the header check.
            byte[] inBuffer = DecryptValue(rgb);

            if ((inBuffer[0] != 0) || (inBuffer[1] != 2)) {
                throw new CryptographicException(PayloadLoader.LoadDecryptedString(70854));
            }

            // The first zero after the 00 02 header ends the padding, and every byte after it is
            // the message. The last byte is left out of the search, so a block whose only zero is
            // its final byte is rejected as well.
            for (int i = 2; i < (inBuffer.Length - 1); i++)  {
                if (inBuffer[i] == 0) {
                    int index = i + 1;
                    int length = inBuffer.Length - index;
                    byte[] rgbOut = new byte[length];
                    Array.Copy(inBuffer, index, rgbOut, 0, length);
                    return rgbOut;
                }
            }
            throw new CryptographicException(PayloadLoader.LoadDecryptedString(70898));
        }
        
        /// <summary>
        /// Compute hash and sign the data.
        /// </summary>
        /// <param name="buffer">the data to hash and sign</param>
        /// <param name="halg">hashing algorithm to use</param>
        /// <returns>the digital signature</returns>
        public byte[] SignData(byte[] buffer, HashAlgorithm halg) {
            // HashName throws unless halg is a SHA1CryptoServiceProvider, so only 20-byte SHA-1
            // digests reach SignHash.
            HashName(halg);

            byte[] hash = halg.ComputeHash(buffer);
            return SignHash(hash);
        }

        /// <summary>
        /// Verify the data
        /// </summary>
        /// <param name="buffer">the data to verify</param>
        /// <param name="halg">the hashing algorithm to use</param>
        /// <param name="signature">the signature to verify</param>
        /// <returns>true if the signature is verified</returns>
        public bool VerifyData(byte[] buffer, HashAlgorithm halg, byte[] signature)   {
            // The same type check as SignData applies before the digest is computed and checked.
            HashName(halg);
        
            byte[] hash = halg.ComputeHash(buffer);
            return VerifyHash(hash, signature);
        }


        /// <summary>
        /// Compute hash and sign the data.
        /// </summary>
        /// <param name="rgbHash">the hash of the data</param>
        /// <param name="str">hashing algorithm tog use</param>
        /// <returns>the digital signature</returns>
        public byte[] SignHash(byte[] rgbHash, string str)   {
            // A null name skips the check; any other name must match, ignoring case, the OID that
            // CryptoConfig maps from a fixed algorithm name.
            SetHashName(str);
            return SignHash(rgbHash);
        }

        /// <summary>
        /// Verify the data
        /// </summary>
        /// <param name="rgbHash">the hash of the data</param>
        /// <param name="str"> hashing algorithm to use</param>
        /// <param name="rgbSignature">the signature to check</param>
        /// <returns>true if the signature is verified</returns>
        public bool VerifyHash(byte[] rgbHash, string str, byte[] rgbSignature)  {
            // The name is checked exactly as in SignHash, and the hash then goes to the private
            // VerifyHash.
            SetHashName(str);
            return VerifyHash(rgbHash, rgbSignature);
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The name of the key exchange algorithm.
        /// </summary>
        public override string KeyExchangeAlgorithm {
            get {return PayloadLoader.LoadDecryptedString(70932);}
        }

        /// <summary>
        /// The name of the signature algorithm.
        /// </summary>
        public override string SignatureAlgorithm {
            get {return PayloadLoader.LoadDecryptedString(70966);}
        }

        /// <summary>
        /// Get and set the size of the key
        /// </summary>
        public override int KeySize {
            // The size is stored in bytes and reported in bits, and it is fixed by the
            // constructor, so the setter always throws.
            get {return keySize * 8;}
            set {throw new InvalidOperationException(PayloadLoader.LoadDecryptedString(71054));}
        }
        #endregion
        
        #region Private Methods
        /// <summary>
        /// Ensure we have a key pair for decryption or signing
        /// </summary>
        private void EnsureKeyPair()  {
            System.Security.Cryptography.RSACryptoServiceProvider rsaProvider = null;
            // An interactive process outside a terminal server session first tries the default key
            // container, and any failure there is swallowed. Services, remote sessions and that
            // failure case use the machine key store instead.
            if (Environment.UserInteractive 
                    && !LicenseCrypto.IsTerminalServerSession()) {                 
                try {
                    rsaProvider = new System.Security.Cryptography.RSACryptoServiceProvider(KeySize);
                }
                catch { }
            }
            if (rsaProvider == null) {
                CspParameters cspParam  = new CspParameters();
                cspParam.Flags = CspProviderFlags.UseMachineKeyStore;
                rsaProvider = new System.Security.Cryptography.RSACryptoServiceProvider(KeySize, cspParam);
            }
            // Only the exported values are kept: the generated key is copied into this instance's
            // LargeInteger fields, and KeySize supplies keySize * 8 bits.
            ImportParameters(rsaProvider.ExportParameters(true));
        }

        /// <summary>
        /// Encrypt the data value
        /// </summary>
        /// <param name="buffer">the data to encrypt</param>
        /// <returns>the encrypted data</returns>
        private byte[] EncryptValue(byte[] buffer)  {
            // Raw public-key operation c = m^e mod n. The input must be exactly keySize bytes and,
            // read as a number, below n, because a larger value would wrap modulo n and never come
            // back intact.
            if (n == null) {
                throw new CryptographicException(PayloadLoader.LoadDecryptedString(71126));
            }
            if (buffer.Length != keySize)  {
                throw new CryptographicException(PayloadLoader.LoadDecryptedString(71168));
            }
            LargeInteger m = new LargeInteger(buffer);
            if (m >= n)  {
                throw new CryptographicException(PayloadLoader.LoadDecryptedString(71240));
            }
            LargeInteger c = m.modPow(e, n);
            // getBytes can return fewer than keySize bytes when the result has leading zero bytes,
            // and AlignBuffer restores the fixed width that Decrypt and VerifyHash index into.
            return AlignBuffer(c.getBytes(), keySize);
        }
    
        /// <summary>
        /// Decrypt the data value
        /// </summary>
        /// <param name="buffer">the data to decrypt</param>
        /// <returns>the decrypted data</returns>
        private byte[] DecryptValue(byte[] buffer)  {
            // Raw private-key operation m = c^d mod n, computed directly with d. It throws without
            // a private exponent and applies the same length and range checks as EncryptValue.
            if (d == null) {
                throw new CryptographicException(PayloadLoader.LoadDecryptedString(71280));
            }
            if (buffer.Length != keySize)  {
                throw new CryptographicException(PayloadLoader.LoadDecryptedString(71338));
            }
            LargeInteger c = new LargeInteger(buffer);
            if (c >= n)   {
                throw new CryptographicException(PayloadLoader.LoadDecryptedString(71410));
            }
            LargeInteger m = c.modPow(d, n);
            return AlignBuffer(m.getBytes(), keySize);
        }

        /// <summary>
        /// Sign the hash value
        /// </summary>
        /// <param name="hash">the hash value to sign</param>
        /// <returns>the signature</returns>
        private byte[] SignHash(byte[] hash)  {
            if (n == null) {
                EnsureKeyPair();
            }

            // Only a 20-byte digest fits the layout built below, so any other length throws.
            if (hash.Length != EXPECTED_HASH_LENGTH)  {
                throw new CryptographicException(PayloadLoader.LoadDecryptedString(71450));
            }
            byte[] rgbOut = new byte[keySize];

            rgbOut[0] = 0;
            rgbOut[1] = 1;
            // pLength is the index of the 00 separator: the identifier and the hash fill the last
            // SHAIdentifier.Length + 20 bytes, and the separator sits just before them, so FF
            // fills indices 2 to pLength - 1. With a 128-byte key, pLength is 107 minus the
            // identifier length.
            int pLength = keySize - hash.Length - SHAIdentifier.Length - 1;
            for (int ni = 2; ni < pLength; ni++) {
                rgbOut[ni] = 0xFF;
            }

            rgbOut[pLength] = 0;
            Array.Copy(SHAIdentifier, 0, rgbOut, pLength + 1, SHAIdentifier.Length);
            Array.Copy(hash, 0, rgbOut, keySize - hash.Length, hash.Length);
            // Signing is the private-key operation, so the padded block goes through DecryptValue,
            // which raises it to d.
            return DecryptValue(rgbOut);
        }

        /// <summary>
        /// Verify the hash value
        /// </summary>
        /// <param name="hash">the hash value</param>
        /// <param name="rgbSignature">the signature</param>
        /// <returns>true if the signature is verified</returns>
        private bool VerifyHash(byte[] hash, byte[] rgbSignature)   {
            // Wrong digest or signature lengths give false rather than an exception.
            if (hash.Length != EXPECTED_HASH_LENGTH)  {
                return false;
            }
            if (rgbSignature.Length != keySize)  {
                return false;
            }
            try {
                // The public-key operation recovers the padded block, which is then compared byte
                // by byte with the layout that SignHash writes, using the same pLength arithmetic.
                byte[] rgbDecrypt = EncryptValue(rgbSignature);
                if ((rgbDecrypt[0] != 0) || (rgbDecrypt[1] != 1))  {
                    return false;
                }

                int pLength = keySize - hash.Length - SHAIdentifier.Length - 1;
                for (int ni = 2; ni < pLength; ni++)  {
                    if (rgbDecrypt[ni] != 0xFF)  {
                        return false;
                    }
                }
                if (rgbDecrypt[pLength] != 0)  {
                    return false;
                }
                
                if (!compareBufferContent(rgbDecrypt, pLength + 1, SHAIdentifier, 0, SHAIdentifier.Length)) {
                    return false;
                }
                return compareBufferContent(rgbDecrypt, keySize - hash.Length, hash, 0, hash.Length);
            }
            catch (System.Security.Cryptography.CryptographicException)  {
                return false;
            }
        }
        #endregion

        #region Private Helper Methods
        /// <summary>
        /// Dispose the object.
        /// </summary>
        /// <param name="disposing">True, if we're disposing the object rather than finalizing it.</param>
        protected override void Dispose(bool disposing)  {
            // Drops the key references, so n is null afterwards and any method that checks n
            // generates a fresh key pair on its next call.
            if (disposing) {
                n = null;
                e = null;
                p = null;
                q = null;
                dp = null;
                dq = null;
                qInv = null;
                d = null;
            }
        }

        /// <summary>
        /// Compare the contents of two buffers
        /// </summary>
        /// <param name="buff1">the first buffer</param>
        /// <param name="first">first bytes from which to compare</param>
        /// <param name="buff2">the second buffer</param>
        /// <param name="second">second bytes from which to compare</param>
        /// <param name="count">count of bytes to compare</param>
        /// <returns>true if the compared bytes are equal</returns>
        private bool compareBufferContent(byte[] buff1, int first, byte[] buff2, int second, int count) {
            // Compares count bytes of buff1 starting at first with buff2 starting at second. Both
            // ranges must lie inside their arrays or indexing throws, and a count of zero returns
            // true.
            int endFirst = first + count;
            int i1 = first;
            int i2 = second;
            while (i1 < endFirst)   {
                if (buff1[i1] != buff2[i2])  {
                    return(false);
                }
                i1++;
                i2++;
            }
            return true;
        }

        /// <summary>
        /// Align the buffer to the given length
        /// <para>
        /// Output is always a positive number
        /// </para>
        /// </summary>
        /// <param name="buff">the buffer to align</param>
        /// <param name="size">alignment size</param>
        /// <returns>the aligned buffer</returns>
        private byte[] AlignBuffer(byte[] buff, int size) {
            // A buffer that is already long enough is returned unchanged. A shorter one is copied
            // right-aligned into a zeroed array, so a 126-byte result with size 128 gets two
            // leading zero bytes and keeps its numeric value.
            if (buff.Length >= size) {
                return(buff);
            }
            byte[] result = new Byte[size];
            int pad = size - buff.Length;
            for (int ni = 0; ni < pad; ni++) {
                result[ni] = 0;
            }
            Array.Copy(buff, 0, result, pad, buff.Length);
            return(result);
        }

        /// <summary>
        /// Check hash algorithm name for PKCS#1 signatures
        /// </summary>
        /// <param name="hash">the algorithm to check</param>
        private void HashName(HashAlgorithm hash) {
            // The check is on the concrete type, so other SHA-1 implementations are rejected too.
            if (!(hash is SHA1CryptoServiceProvider))   {
                throw new ArgumentException(PayloadLoader.LoadDecryptedString(71502));
            }
        }
        
        /// <summary>
        /// Check hash algorithm name for XML signatures
        /// </summary>
        /// <param name="str">the name of the algorithm to check</param>
        private void SetHashName(string str) {
            if (str != null) {
                if (string.Compare(str, CryptoConfig.MapNameToOID(PayloadLoader.LoadDecryptedString(71588))
                        , true) != 0) {
                    throw new ArgumentException(PayloadLoader.LoadDecryptedString(71600));
                }
            }
        }
        #endregion
    }
}
