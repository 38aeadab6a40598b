/*
 * Carries the reader's current state and a free-text detail across application domains or
 * processes. Because it derives from MarshalByRefObject, remote callers work through a proxy to
 * this one instance rather than on a copy.
 */
using System;

namespace Text2GoLib
{
    public class Text2GoStatus : System.MarshalByRefObject
    {
        private Text2GoState state;
        /// <summary>
        /// Starts as an empty string rather than null, so readers can use the description before
        /// anyone sets it.
        /// </summary>
        private String detailedDescription = "";

        public Text2GoState State
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return this.state; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { this.state = value; }
        }

        public String DetailedDescription
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return this.detailedDescription; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { this.detailedDescription = value; }
        }

        /// <summary>
        /// Returning null gives the remoting lease no expiry, so idle remote callers are never
        /// disconnected from this object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
    
}
