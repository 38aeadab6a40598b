/*
 * Namespaces that files of this part name in using directives but take nothing from. They are
 * declared here so that those directives resolve; they hold no types.
 */
namespace QuadaRen.HttpCmds
{
}

namespace Text2GoLocalServerTypes
{
}

namespace Text2GoServerLib.Audio
{
}
