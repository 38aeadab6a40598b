/*
 * Holds an update manifest for shared rules: the language it covers and its list of update
 * entries, as read-write properties with a public constructor.
 */
using System.Collections.Generic;

namespace Text2GoServerLib.TextTransform.Sharing
{
	public class UpdateManifest
	{
		private string _LanguageId;
		/// <summary>
		/// Starts as an empty list, so Entries is never null unless a caller assigns null.
		/// </summary>
		private List<UpdateEntry> _Entries = new List<UpdateEntry>();

        #region properties

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public UpdateManifest()
		{
		}

        public string LanguageId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _LanguageId; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _LanguageId = value; }
        }

		public List<UpdateEntry> Entries
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _Entries; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _Entries = value; }
        }
        #endregion
	}
}
