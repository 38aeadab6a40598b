/*
 * Wraps one bool in a reference type, so several holders share a single value and see each other's
 * changes.
 */
namespace Text2GoLib
{
    public class LockableBool
    {
        private bool isTrue;

        public bool IsTrue
        {
          [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
          get { return this.isTrue; }
          [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
          set { this.isTrue = value; }
        }
    }
}
