/*
 * A playlist as the exporters offer it and a document keeps it: a name and a kind. Two playlists
 * are equal when both match, so lists can be searched with Contains, and they sort by name,
 * ignoring case, then by kind.
 */
using System;

namespace Text2GoLib
{
    [Serializable]
    public class PlayList : IComparable<PlayList>
    {
        private string name = String.Empty;
        private PlayListType type = PlayListType.Empty;

        public PlayList()
        {
        }

        public PlayList(string name, PlayListType type)
        {
            this.name = name;
            this.type = type;
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public PlayListType Type
        {
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// A playlist without a name stands for none.
        /// </summary>
        public bool IsEmpty
        {
            get { return String.IsNullOrEmpty(name); }
        }

        public int CompareTo(PlayList other)
        {
            if (ReferenceEquals(other, null))
                return 1;
            int result = String.Compare(name, other.name, StringComparison.OrdinalIgnoreCase);
            return result != 0 ? result : type.CompareTo(other.type);
        }

        public override bool Equals(object obj)
        {
            PlayList other = obj as PlayList;
            return !ReferenceEquals(other, null) && name == other.name && type == other.type;
        }

        public override int GetHashCode()
        {
            return (name == null ? 0 : name.GetHashCode()) ^ type.GetHashCode();
        }

        public static bool operator ==(PlayList a, PlayList b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(PlayList a, PlayList b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return name;
        }
    }
}
