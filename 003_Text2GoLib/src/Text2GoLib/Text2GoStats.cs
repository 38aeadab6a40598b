/*
 * Keeps running totals of converted tracks and their combined length in seconds in the current
 * user's registry through RegistryUtilities. addTrack reads both totals and writes them back
 * increased; the properties read them, passing 0 as the second argument, and format the length as
 * text.
 */
using System;

namespace Text2GoLib
{
  public class Text2GoStats
  {
    #region Fields

    private const string KEY_TOTAL_CONVERTED_TRACKS = "TotalConvertedTracks";
    private const string KEY_TOTAL_TRACK_LENGTH_SECONDS = "TotalTrackLengthInSeconds";

    #endregion //Fields

    #region Construction
    public Text2GoStats() {
    }
    #endregion //Construction

    #region Properties

    public static int TotalConvertedTracks
    {
      get
      {
        return RegistryUtilities.getText2GoCurrentUserRegistryInt(KEY_TOTAL_CONVERTED_TRACKS, 0);
      }
    }

    public static int TotalTrackLengthInSeconds
    {
      get { return RegistryUtilities.getText2GoCurrentUserRegistryInt(KEY_TOTAL_TRACK_LENGTH_SECONDS, 0);}
    }

    /// <summary>
    /// Days are folded into hours, and a zero hour count is left out. For example, 3725 seconds
    /// gives "1 hour 2 minutes and 5 seconds", and 90000 seconds gives "25 hours 0 minutes and 0
    /// seconds".
    /// </summary>
    public static string TotalTrackLength
    {
      get
      {
        TimeSpan ts = TimeSpan.FromSeconds(TotalTrackLengthInSeconds);
        int totalHours = ts.Days * 24 + ts.Hours;
        string hours;

        if (totalHours == 1)
          hours = "1 hour ";
        else
          hours = totalHours > 1 ? string.Format("{0} hours ", totalHours) : string.Empty;

        return string.Format("{0}{1}{2} and {3}{4}", hours, ts.Minutes, ts.Minutes == 1 ? " minute" : " minutes",
          ts.Seconds, ts.Seconds == 1 ? " second" : " seconds");  
      }
    }
    #endregion //Properties

    #region Public Methods
    /// <summary>
    /// Each total is read and written separately, so the two values are updated in two steps. The
    /// sum uses plain int addition.
    /// </summary>
    public static void addTrack(int lengthInSeconds)
    {
      //update Registry
      RegistryUtilities.setText2GoCurrentUserRegistryInt(KEY_TOTAL_CONVERTED_TRACKS, TotalConvertedTracks + 1);
      RegistryUtilities.setText2GoCurrentUserRegistryInt(KEY_TOTAL_TRACK_LENGTH_SECONDS, TotalTrackLengthInSeconds + lengthInSeconds);
    }
    #endregion //Public Methods
  }
}
