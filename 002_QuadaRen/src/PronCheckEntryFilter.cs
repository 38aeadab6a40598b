/*
 * The check dialog's filter over its word list. An entry passes when its State has a bit in
 * PronStateFilter (a New entry, which the dialog's Add makes, always does) and, while
 * DictionaryFilter names a dictionary, its correction (if it has one) belongs to that dictionary.
 * Changing either property raises FilterChanged, so the filtered view rebuilds itself; setting the
 * value it already holds raises nothing.
 */
using System;
using Text2GoLib.Models;

namespace QuadaRen
{
    public class PronCheckEntryFilter : IFilter<PronCheckEntry>
    {
        private PronCheckState mPronStateFilter;
        private string mDictionaryFilter;

        public event EventHandler FilterChanged;

        public PronCheckState PronStateFilter
        {
            get { return mPronStateFilter; }
            set
            {
                if (mPronStateFilter == value)
                    return;
                mPronStateFilter = value;
                OnFilterChanged();
            }
        }

        /// <summary>
        /// A dictionary id; null or empty shows the corrections of every dictionary.
        /// </summary>
        public string DictionaryFilter
        {
            get { return mDictionaryFilter; }
            set
            {
                if (mDictionaryFilter == value)
                    return;
                mDictionaryFilter = value;
                OnFilterChanged();
            }
        }

        public bool isItemValid(PronCheckEntry item)
        {
            if ((item.State & (mPronStateFilter | PronCheckState.New)) == 0)
                return false;
            return string.IsNullOrEmpty(mDictionaryFilter) || item.Correction == null
                || item.Correction.ParentCollection == null || item.Correction.ParentCollection.Id == mDictionaryFilter;
        }

        private void OnFilterChanged()
        {
            if (FilterChanged != null)
                FilterChanged(this, EventArgs.Empty);
        }
    }
}
