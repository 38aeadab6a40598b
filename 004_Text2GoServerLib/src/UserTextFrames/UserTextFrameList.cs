/*
 * A bindable list of user-defined text frames that a data-bound control can edit, including adding
 * new rows.
 */
using System.Collections.Generic;
using IdSharp.Tagging.ID3v2.Frames;

namespace UserTextFrames
{
    sealed class UserTextFrameList : System.ComponentModel.BindingList<ITXXXFrame>
    {
        public UserTextFrameList()
        {
            AllowNew = true;
        }

        public UserTextFrameList(IList<ITXXXFrame> userDefineTextList)
            : base(userDefineTextList)
        {
            AllowNew = true;
        }

        /// <summary>
        /// Called when a bound control or AddNew asks for a new row; it creates an empty TxxxFrame
        /// and adds it, so the new item is already in the list when it is returned.
        /// </summary>
        protected override object AddNewCore()
        {
            ITXXXFrame newCustomProp = new TxxxFrame();
            Add(newCustomProp);
            return newCustomProp;
        }

        protected override void InsertItem(int index, ITXXXFrame customPropToAdd)
        {
            // allow duplicate keys
            base.InsertItem(index, customPropToAdd);
        }
    }
}
