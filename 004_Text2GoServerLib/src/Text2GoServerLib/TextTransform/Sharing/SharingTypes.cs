/*
 * The states of the dictionary download manager and of a contributor, and the date form given as
 * the version of a merged cleanup rule.
 */
using System;

namespace Text2GoServerLib.TextTransform.Sharing
{
    /// <summary>
    /// The server's status reads an idle manager as Inactive.
    /// </summary>
    public enum PronUpdateManagerState
    {
        Idle,
        Downloading,
        Uploading,
        Inactive = Idle
    }

    public enum ContributorStatus
    {
        Undifined,
        Trusted,
        Banned
    }

    public static class Helper_String
    {
        /// <summary>
        /// A date as a version string, year.month.day, e.g. 2009.3.14.
        /// </summary>
        public static string BuildDate(DateTime date)
        {
            return string.Format("{0}.{1}.{2}", date.Year, date.Month, date.Day);
        }
    }
}
