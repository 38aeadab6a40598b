/*
 * An object that SingletonManager releases at clean-up. releaseInstance must take the object out
 * of the manager through SingletonManager.unregisterSingleton.
 */
namespace Text2GoLib
{
    public interface ISingleton
    {
        void releaseInstance();
    }
}
