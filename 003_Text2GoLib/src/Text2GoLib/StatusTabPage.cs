/*
 * The page the status dialog opens on. The value is the index of its tab: 0 lists the pending
 * documents (what is being spoken or converted), 1 the completed ones, whose pronunciation can be
 * checked again.
 */
namespace Text2GoLib
{
    public enum StatusTabPage
    {
        General = 0,
        Speaking = 0,
        Pronunciation = 1
    }
}
