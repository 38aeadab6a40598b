namespace Ionic.Utils.Zip
{
    // ReSharper disable InconsistentNaming
    // ReSharper disable UnusedMember.Local
    // ReSharper disable UnusedMember.Global
    internal class ZipConstants
    {
        /// <summary>
        ///   end of central dir signature
        /// </summary>
        public const uint EndOfCentralDirectorySignature = 0x06054b50;

        /// <summary>
        ///   local file header signature
        /// </summary>
        public const int ZipEntrySignature = 0x04034b50;

        /// <summary>
        ///   span signature
        /// </summary>
        public const int ZipEntryDataDescriptorSignature = 0x08074b50;

        /// <summary>
        ///   central directory header signature
        /// </summary>
        public const int ZipDirEntrySignature = 0x02014b50;

        public const int AesKeySize = 192; // bits
        public const int AesBlockSize = 128; // bits

        public const ushort AesAlgId128 = 0x660E;

        public const ushort AesAlgId192 = 0x660F;

        public const ushort AesAlgId256 = 0x6610;
    }
}
