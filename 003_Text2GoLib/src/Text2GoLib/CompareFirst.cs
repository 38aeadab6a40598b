/*
 * Orders key/value pairs by key alone and ignores the values, so a sorted pair list can be
 * searched with a probe pair holding any value.
 */
using System;
using System.Collections.Generic;

namespace Text2GoLib
{
    // Comparer for use in finding a KeyValuePair given the Key
    public class CompareFirst<TKey, TValue> : IComparer<KeyValuePair<TKey, TValue>> where TKey : IComparable<TKey>
    {
        public int Compare(KeyValuePair<TKey, TValue> lhs, KeyValuePair<TKey, TValue> rhs)
        {
            return lhs.Key.CompareTo(rhs.Key);
        }
    }
}
