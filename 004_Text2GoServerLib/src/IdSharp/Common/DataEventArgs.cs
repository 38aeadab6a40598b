/*
 * Event argument types that carry one value of any type to handlers. The cancellable variant adds
 * a flag and a reason that a handler can set, and the code that raised the event can read them
 * once the handlers return.
 */
using System;

namespace IdSharp.Common
{
    public class DataEventArgs<T> : EventArgs
    {
        private T _data;

        public DataEventArgs(T data)
        {
            _data = data;
        }

        public T Data
        {
            get { return _data; }
        }
    }

    public sealed class CancelDataEventArgs<T> : DataEventArgs<T>
    {
        private bool _cancel;
        private string _cancelReason;

        public CancelDataEventArgs(T data)
            : base(data)
        {
            _cancel = false;
        }

        public bool Cancel
        {
            get { return _cancel; }
            set { _cancel = value; }
        }

        public string CancelReason
        {
            get { return _cancelReason; }
            set { _cancelReason = value; }
        }
    }
}
