/*
 * A bindable list of audio-tag commercial frames; AllowNew lets a bound editor add rows, and
 * AddNewCore creates each one as an empty CommercialInfoFrame.
 */
using System.Collections.Generic;
using IdSharp.Tagging.ID3v2;
using IdSharp.Tagging.ID3v2.Frames;
using System.ComponentModel;

namespace Id3Frames
{
    internal sealed class CommercialFrameList : BindingList<ICommercial>
    {
        public CommercialFrameList()
        {
            AllowNew = true;
        }

        /// <summary>
        /// BindingList wraps the given list instead of copying it, so edits show up in the caller's
        /// list.
        /// </summary>
        public CommercialFrameList(IList<ICommercial> commercialInfoList)
            : base(commercialInfoList)
        {
            AllowNew = true;
        }

        protected override object AddNewCore()
        {
            ICommercial myItem = new CommercialInfoFrame();
            this.Add(myItem);
            return myItem;
        }

        protected override void InsertItem(int index, ICommercial item)
        {
            base.InsertItem(index, item);
        }
    }
}
