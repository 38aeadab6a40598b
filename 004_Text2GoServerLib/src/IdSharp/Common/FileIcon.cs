/*
 * Keeps two image lists, 16×16 and 64×64, that hold one icon per file extension, so one index
 * works for either size. The static constructor seeds three default icons. GetFileIconIndex checks
 * a cache and, the first time it sees an extension, fetches a new icon pair and appends it to both
 * lists. Every add goes to both lists together, which keeps their indices aligned.
 */
namespace IdSharp.Common
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using Strings;

    public static class FileIcon
    {
        /// <summary>
        /// Maps extension text, including its leading separator, to the shared image index. Keys
        /// are case-sensitive, so extensions that differ only in case get separate entries.
        /// </summary>
        private static readonly Dictionary<string, int> _iconIndexByExtension;
        private static readonly ImageList _largeImageList;
        private static readonly ImageList _smallImageList;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static FileIcon()
        {
            _smallImageList = new ImageList();
            _smallImageList.ColorDepth = ColorDepth.Depth8Bit;
            _smallImageList.ImageSize = new Size(16, 16);
            _smallImageList.TransparentColor = Color.Transparent;
            _largeImageList = new ImageList();
            _largeImageList.ColorDepth = ColorDepth.Depth8Bit;
            _largeImageList.ImageSize = new Size(0x40, 0x40);
            _largeImageList.TransparentColor = Color.Transparent;
            _iconIndexByExtension = new Dictionary<string, int>();
            // The seeding order fixes the first indices: the two system icons take 0 and 1, and
            // the icon for no extension takes 2. Index 2 is the fallback returned elsewhere.
            AddSystemIcon(0);
            AddSystemIcon(2);
            AddFileIcon(null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int AddFileIcon(string extension)
        {
            ShellFileInfo icon;
            icon = new ShellFileInfo();
            NativeMethods.ne(extension, 0x80, ref icon, (uint) Marshal.SizeOf(icon), 0x110);
            Icon icon2 = Icon.FromHandle(icon.dKA1A1PRd);
            _largeImageList.Images.Add(icon2);
            NativeMethods.duC94iimc(icon.dKA1A1PRd);
            icon = new ShellFileInfo();
            NativeMethods.ne(extension, 0x80, ref icon, (uint) Marshal.SizeOf(icon), 0x111);
            icon2 = Icon.FromHandle(icon.dKA1A1PRd);
            SmallImageList.Images.Add(icon2);
            NativeMethods.duC94iimc(icon.dKA1A1PRd);
            if (extension != null)
            {
                // The index is read after the small list's add, so with three seeded icons the
                // first new extension gets 3.
                int index = SmallImageList.Images.Count - 1;
                _iconIndexByExtension.Add(extension, index);
                return index;
            }
            // A null extension is not cached and returns 2, the index of the icon the constructor
            // added for null.
            return 2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AddSystemIcon(uint flags)
        {
            // The flags are widened before the large fetch and gain bit 1 for the small fetch; for
            // example, 2 becomes 0x112 and then 0x113.
            flags |= 0x110;
            ShellFileInfo icon;
            icon = new ShellFileInfo();
            NativeMethods.ne(null, 0x10, ref icon, (uint) Marshal.SizeOf(icon), flags);
            Icon icon2 = Icon.FromHandle(icon.dKA1A1PRd);
            _largeImageList.Images.Add(icon2);
            NativeMethods.duC94iimc(icon.dKA1A1PRd);
            flags = flags | 1;
            NativeMethods.ne(null, 0x10, ref icon, (uint) Marshal.SizeOf(icon), flags);
            icon2 = Icon.FromHandle(icon.dKA1A1PRd);
            SmallImageList.Images.Add(icon2);
            NativeMethods.duC94iimc(icon.dKA1A1PRd);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetFileIconIndex(string filename)
        {
            // The extension runs from the last occurrence of the loaded separator to the end, so
            // it keeps the separator. A name without the separator falls back to index 2, and a
            // null name throws.
            int index = filename.LastIndexOf(PayloadLoader.LoadDecryptedString(55988));
            if (index > -1)
            {
                string extension = filename.Substring(index);
                int iconIndex;
                if (_iconIndexByExtension.TryGetValue(extension, out iconIndex))
                {
                    return iconIndex;
                }
                // An unseen extension appends a new icon pair and caches its index, so later calls
                // with that extension reuse it.
                return AddFileIcon(extension);
            }
            return 2;
        }

        public static ImageList LargeImageList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _largeImageList;
            }
        }

        public static ImageList SmallImageList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _smallImageList;
            }
        }
    }
}
