/*
 * Static helpers find transform collections by id or name, compare and copy lists of
 * per-collection options, and filter collections by those options. Options and collections are
 * linked only through the id string. A disabled option removes its collection from the filtered
 * list, while a collection with no option stays in.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Text2GoServerLib.TextTransform
{
    public class TextTransformOptionsHelper
    {
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static int getTransformCollectionIndexById(List<TextTransformCollection> transformCollections, string id)
        {
            int i = 0;
            // A null or empty id returns -1 without scanning. Ids are compared by exact,
            // case-sensitive value, and the first match wins.
            if (!string.IsNullOrEmpty(id))
                foreach (TextTransformCollection collection in transformCollections)
                {
                    if (collection.Id == id)
                        return i;
                    i++;
                }
            return -1;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static int getTransformCollectionIndexByName(List<TextTransformCollection> transformCollections, string name)
        {
            int i = 0;
            if (!string.IsNullOrEmpty(name))
                foreach (TextTransformCollection collection in transformCollections)
                {
                    // Names are compared ignoring case, so Rules and RULES match.
                    if (string.Compare(collection.Name, name, true) == 0)
                        return i;
                    i++;
                }
            return -1;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static bool areTextTransformOptionsIdentical(List<TextTransformOptions> oldOptions, List<TextTransformOptions> newOptions)
        {
            // oldOptions must be non-null whenever newOptions is. Only Id and IsEnabled are
            // compared, position by position, so the same entries in a different order count as a
            // change. For example, old [A on, B off] against new [A on, B on] differs at index 1
            // and gives false.
            if (oldOptions == null && newOptions == null)
                return true;
            if (newOptions == null)
                return false;
            bool bChanged = (oldOptions.Count != newOptions.Count);
            if (!bChanged)
                for (int i = 0; i < oldOptions.Count; i++)
                    if (oldOptions[i].Id != newOptions[i].Id || oldOptions[i].IsEnabled != newOptions[i].IsEnabled)
                    {
                        bChanged = true;
                        break;
                    }
            return !bChanged;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static void duplicateTextTransformOptions(List<TextTransformOptions> destOptions, List<TextTransformOptions> srcOptions)
        {
            // Clearing comes first, so a null source leaves an empty list. Passing the same list
            // as both arguments also ends with it empty.
            destOptions.Clear();
            if (srcOptions == null)
                return;
            foreach (TextTransformOptions duplicate in srcOptions)
                destOptions.Add(new TextTransformOptions(duplicate));
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static List<TextTransformCollection> getEnabledCollections(List<TextTransformCollection> transformCollections, List<TextTransformOptions> transformOptions)
        {
            // Works on a new list, so the caller's list is unchanged. For collections [X, Y, Z]
            // and options [Y off, Q off], Y is removed and Q matches nothing, giving [X, Z]. When
            // ids repeat, only the first match is removed for each disabled option.
            List<TextTransformCollection> enabledCollections = new List<TextTransformCollection>(transformCollections);
            foreach (TextTransformOptions option in transformOptions)
                if (!option.IsEnabled)
                {
                    int idx = getTransformCollectionIndexById(enabledCollections, option.Id);
                    if (idx != -1)
                        enabledCollections.RemoveAt(idx);
                }
            return enabledCollections;
        }
    }
}
