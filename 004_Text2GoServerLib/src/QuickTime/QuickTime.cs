/*
 * Reads and writes QuickTime atom headers, each a 32-bit size followed by a 32-bit type code; a
 * size of 0 means the atom runs to end of file, and a size of 1 means a 64-bit size follows the
 * type. Each header looks up its type in a registry, and CreateAtom lets a known type build its
 * own atom object, falling back to a plain QTAtom for unknown types. The root type describes the
 * top of the tree and builds no atom of its own.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;
namespace QuickTime
{
	public class QTRootAtomType : QTAtomType
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public QTRootAtomType()
			: base("root", true)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override QTAtom Create(QTAtomHdr header, QTAtom parent)
		{
			return null;
		}
	}

	public class QTAtomHdr
	{
		long m_position;
		long m_length;
		bool m_isLengthToEndOfFile;
		uint m_typeId;
		QTAtomType m_atomType;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public QTAtomHdr(long position, long length, bool isLengthToEndOfFile, uint typeId)
		{
			m_position = position;
			m_length = length;
			m_isLengthToEndOfFile = isLengthToEndOfFile;
			m_typeId = typeId;
			// A null entry here makes IsKnownType false and sends CreateAtom to the plain QTAtom
			// fallback.
			m_atomType = QTAtomTypeRegistry.Instance.GetAtom(typeId);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static QTAtomHdr Read(QTReader reader)
		{
			long position = reader.Position;
			long length = reader.ReadUInt32();
			uint typeId = reader.ReadUInt32();

			bool isLengthToEndOfFile = false;
			if (length <= 1 && length >= 0)
			{
				if (length == 0)
				{
					// Example: a header at position 1000 in a 5000-byte file takes length 4000,
					// the rest of the file.
					length = reader.Length - position;
					isLengthToEndOfFile = true;
				}
				else if (length == 1)
				{
					// Extended form: the real size is the 64-bit value after the type code, so
					// this header takes 16 bytes instead of 8.
					length = (long) reader.ReadUInt64();
				}
			}

			return new QTAtomHdr(position, length, isLengthToEndOfFile, typeId);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Write(QTWriter writer, long length)
		{
			uint length32 = 0;
			bool useExtendedSize = false;
			// Leaving length32 at 0 writes the end-of-file marker, whatever length is passed.
			if (IsLengthToEndOfFile)
			{
			}
			else if (length < uint.MaxValue)
			{
				length32 = (uint) length;
			}
			else
			{
				length32 = 1;
				useExtendedSize = true;
			}

			writer.WriteUInt32(length32);
			writer.WriteUInt32(TypeId);

			if (useExtendedSize)
			{
				writer.WriteUInt64((ulong) length);
			}
		}

		public long Position
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return m_position; }
		}

        public long Length
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return m_length; }
		}

        public bool IsLengthToEndOfFile
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return m_isLengthToEndOfFile; }
		}

        public uint TypeId
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return m_typeId; }
		}

		public bool IsKnownType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (m_atomType != null); }
		}

        public bool HasChildren
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (IsKnownType)
				{
					return AtomType.HasChildren;
				}
				return false;
			}
		}

        public QTAtomType AtomType
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return m_atomType; }
		}

		public long NextAtomPosition
		{
			// The format counts the header inside the atom size, so this is where the next sibling
			// starts; e.g. 1000 + 4000 = 5000.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return m_position + m_length; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			return String.Format("{0} pos: {1}(0x{0:x08}) len: {2} {3}", Convert.ToString(m_position, 16), m_position, m_length, QTAtomType.TypeToString(m_typeId));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public QTAtom CreateAtom(QTAtom parent)
		{
			// Unknown types still get a plain QTAtom, so their bytes can be kept or skipped
			// without knowing the type.
			if (IsKnownType)
			{
				return m_atomType.Create(this, parent);
			}
			return new QTAtom(this, parent);
		}
	}
}
