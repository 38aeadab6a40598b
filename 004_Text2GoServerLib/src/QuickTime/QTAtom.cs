/*
 * The base of the atom tree and of the atom types. A QTAtom is one box of an MPEG-4/QuickTime
 * file: a container reads its children from the stream and writes them behind a header sized from
 * their new lengths; any other atom that no class parses is copied from the source file as it was
 * read. A QTAtomType names a four-character code, says whether atoms of that code hold children,
 * and creates the atom object for a parsed header or, through Create(), a fresh empty atom.
 */
using System.Collections.Generic;
using System.IO;

namespace QuickTime
{
    public class QTAtomType
    {
        uint atomType;
        bool hasChildren;

        public QTAtomType(string type, bool hasChildren)
        {
            this.atomType = StringToType(type);
            this.hasChildren = hasChildren;
        }

        public uint AtomType
        {
            get { return atomType; }
        }

        public bool HasChildren
        {
            get { return hasChildren; }
        }

        /// <summary>
        /// Types without an atom class of their own get a plain QTAtom.
        /// </summary>
        public virtual QTAtom Create(QTAtomHdr header, QTAtom parent)
        {
            return new QTAtom(header, parent);
        }

        /// <summary>
        /// A new atom of this type that is not yet in a tree or in a file.
        /// </summary>
        public QTAtom Create()
        {
            return Create(new QTAtomHdr(0, 0, false, atomType), null);
        }

        /// <summary>
        /// Packs the first four characters, one byte each, into a big-endian code; a shorter
        /// string is padded with spaces.
        /// </summary>
        public static uint StringToType(string type)
        {
            uint code = 0;
            for (int i = 0; i < 4; i++)
                code = (code << 8) | (byte)(i < type.Length ? type[i] : ' ');
            return code;
        }

        public static string TypeToString(uint type)
        {
            char[] chars = new char[4];
            for (int i = 0; i < 4; i++)
                chars[i] = (char)((type >> (24 - 8 * i)) & 0xFF);
            return new string(chars);
        }
    }

    public class QTAtom
    {
        QTAtomHdr header;
        QTAtom parent;
        List<QTAtom> children = new List<QTAtom>();

        public QTAtom(QTAtomHdr header, QTAtom parent)
        {
            this.header = header;
            this.parent = parent;
        }

        public QTAtomHdr Header
        {
            get { return header; }
        }

        public List<QTAtom> Children
        {
            get { return children; }
        }

        /// <summary>
        /// The top of the tree this atom is in, or null while it is not under a QTRoot.
        /// </summary>
        public QTRoot Root
        {
            get
            {
                QTAtom atom = this;
                while (atom.parent != null)
                    atom = atom.parent;
                return atom as QTRoot;
            }
        }

        bool IsContainer
        {
            get { return header.HasChildren || children.Count > 0; }
        }

        /// <summary>
        /// Called with the reader just past this atom's header. A container reads its children up
        /// to its end; other atoms leave their data in the file.
        /// </summary>
        public virtual void Read(QTReader reader)
        {
            if (!header.HasChildren)
                return;
            long position = reader.Position;
            while (position + 8 <= header.NextAtomPosition)
            {
                reader.Seek(position, SeekOrigin.Begin);
                QTAtomHdr childHeader = QTAtomHdr.Read(reader);
                if (childHeader.Length < 8)
                    break;
                QTAtom child = childHeader.CreateAtom(this);
                child.Read(reader);
                children.Add(child);
                position = childHeader.NextAtomPosition;
            }
        }

        public virtual void Write(QTReader reader, QTWriter writer)
        {
            if (!IsContainer)
            {
                reader.Seek(header.Position, SeekOrigin.Begin);
                CopyData(reader, writer, header.Length);
                return;
            }
            header.Write(writer, CalculateNewLength());
            foreach (QTAtom child in children)
                child.Write(reader, writer);
        }

        public virtual long CalculateNewLength()
        {
            if (!IsContainer)
                return header.Length;
            long length = 8;
            foreach (QTAtom child in children)
                length += child.CalculateNewLength();
            return length;
        }

        public override string ToString()
        {
            return header.ToString();
        }

        public void AddChild(QTAtom atom)
        {
            InsertChild(children.Count, atom);
        }

        public void InsertChild(int index, QTAtom atom)
        {
            atom.parent = this;
            children.Insert(index, atom);
        }

        /// <summary>
        /// Inserts before the first direct child of the given type, or at the end if there is none.
        /// </summary>
        public void InsertChild(string beforeType, QTAtom atom)
        {
            uint typeId = QTAtomType.StringToType(beforeType);
            int index = children.FindIndex(child => child.Header.TypeId == typeId);
            InsertChild(index < 0 ? children.Count : index, atom);
        }

        public QTAtom FindChildByType(string type)
        {
            return FindChildByTypes(type);
        }

        /// <summary>
        /// The first atom below this one, depth first, whose type is any of the given types.
        /// </summary>
        public QTAtom FindChildByTypes(params string[] types)
        {
            List<QTAtom> found = FindChildrenByTypes(types);
            return found.Count > 0 ? found[0] : null;
        }

        public List<QTAtom> FindChildrenByType(string type)
        {
            return FindChildrenByTypes(type);
        }

        /// <summary>
        /// Every atom below this one, depth first, whose type is any of the given types.
        /// </summary>
        public List<QTAtom> FindChildrenByTypes(params string[] types)
        {
            List<uint> typeIds = new List<uint>();
            foreach (string type in types)
                typeIds.Add(QTAtomType.StringToType(type));
            List<QTAtom> found = new List<QTAtom>();
            AddChildrenByTypes(typeIds, found);
            return found;
        }

        void AddChildrenByTypes(List<uint> typeIds, List<QTAtom> found)
        {
            foreach (QTAtom child in children)
            {
                if (typeIds.Contains(child.Header.TypeId))
                    found.Add(child);
                child.AddChildrenByTypes(typeIds, found);
            }
        }

        /// <summary>
        /// Copies length bytes from the reader's position to the writer.
        /// </summary>
        protected void CopyData(QTReader reader, QTWriter writer, long length)
        {
            byte[] buffer = new byte[65536];
            while (length > 0)
            {
                int count = (int)System.Math.Min(buffer.Length, length);
                reader.ReadData(buffer, count);
                writer.WriteData(buffer, count);
                length -= count;
            }
        }
    }
}
