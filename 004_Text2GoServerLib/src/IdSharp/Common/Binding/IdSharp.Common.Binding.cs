/*
 * Event data that names a property and gives a message about why its data is invalid. Both are set
 * in the constructor and can only be read afterwards.
 */
using System;

namespace IdSharp.Common.Binding
{
    public sealed class InvalidDataEventArgs : EventArgs
    {
        private string propertyName;

        private string message;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public InvalidDataEventArgs(string propertyName, string message)
        {
            this.propertyName = propertyName;
            this.message = message;
        }

        /// <summary>
        /// Returns the value passed as propertyName, even though the property itself is named
        /// Property.
        /// </summary>
        public string Property
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return propertyName; }
        }

        public string Message
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return message; }
        }
    }
}
