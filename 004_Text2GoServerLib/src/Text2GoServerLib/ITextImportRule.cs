/*
 * The contract of a text import rule and the stage it runs at. Every rule works on the text just
 * added to a document, when addText runs, and on each piece of text just before it is converted
 * to audio; a rule does its work in whichever of its two process methods it needs and hands the
 * other input back unchanged.
 */
using Text2GoLib;

namespace Text2GoServerLib
{
    public enum RuleStage
    {
        PLAIN_TEXT_CONVERSION
    }

    public interface ITextImportRule
    {
        RuleStage Stage { get; }
        void process(Text2GoDoc doc);
        string process(string text);
    }
}

// The language codes the rule manager imports hold no type the server uses yet.
namespace Text2GoLib.LanguageCodes
{
}
