/*
 * How often the shared pronunciation dictionaries are checked for updates; the setting stores the
 * member name.
 */
namespace Text2GoLib
{
    public enum PronUpdateFrequency
    {
        twice_a_day,
        once_a_day,
        twice_a_week,
        once_a_week,
        monthly,
        // The settings' default: DownloadManager checks daily, as for once_a_day.
        Daily
    }
}
