// Stand-in for the Chilkat .NET library: the server only imports its namespace and calls nothing
// in it, so the namespace is all there is.
namespace ChilkatDotNet2
{
}
