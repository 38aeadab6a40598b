/*
 * Keeps a process-wide list of ISingleton objects so that they can all be released in one call.
 */
using System.Collections.Generic;

namespace Text2GoLib
{
    public class SingletonManager
    {
        private static SingletonManager manager;
        private List<ISingleton> singletonInstances = new List<ISingleton>();

        /// <summary>
        /// Creates the manager on first access and returns that same instance on every later
        /// access.
        /// </summary>
        public static SingletonManager Instance
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                if (manager == null)
                {
                    manager = new SingletonManager();
                }
                return manager;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void registerSingleton(ISingleton singleton)
        {
            singletonInstances.Add(singleton);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void unregisterSingleton(ISingleton singleton)
        {
            this.singletonInstances.Remove(singleton);
        }

        /// <summary>
        /// Releases the most recently registered object first and repeats until the list is empty.
        /// Each releaseInstance call must therefore remove its own object, through
        /// unregisterSingleton. Otherwise the loop keeps calling the same object and never ends.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void cleanup()
        {
            while (this.singletonInstances.Count > 0)
            {
                this.singletonInstances[this.singletonInstances.Count - 1].releaseInstance();
            }
        }
    }
}
