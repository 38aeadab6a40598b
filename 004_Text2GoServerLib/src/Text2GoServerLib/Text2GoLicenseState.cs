/*
 * Holds a serializable snapshot of license status: whether the product is licensed, how many trial
 * days remain and a SortedList of key/value data. All three are set once in the constructor and
 * exposed read-only, alongside a readable phrase describing when the trial ends.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using System.Runtime.CompilerServices;

using Text2GoServerLib.TextTransform;

using Text2GoLib;
using QuickTime;

namespace Text2GoServerLib
{
#region Text2GoLicenseState Class

[Serializable()]
public class Text2GoLicenseState
{
	private	bool		isLicensed;
	private int			remainingTrialDays;
	private SortedList	keyValueList;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public Text2GoLicenseState(bool isLicensed, int remainingTrialDays, SortedList keyValueList)
    {
        this.isLicensed         = isLicensed;
        this.remainingTrialDays = remainingTrialDays;
        this.keyValueList       = keyValueList;
    }

    #region Properties
    public bool IsLicensed
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return isLicensed; }
    }
    
    public int RemainingTrialDays
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return remainingTrialDays; }
    }
    
    public SortedList KeyValueList
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return keyValueList; }
    }
    
    public string RemainingTrialDescription
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            // The expiry date is today plus the remaining days, so 3 days gives "expires in 3 days
            // on" followed by that date in long form. A count of 1 uses the singular "day", and
            // zero or negative counts yield "has expired" without using the date.
            DateTime now = DateTime.Today;
            now = now.AddDays(RemainingTrialDays);
            string expireDate = now.ToLongDateString();
            
            if (RemainingTrialDays > 0) {
                string days = RemainingTrialDays == 1 ? "day" : "days"; 
                return String.Format("expires in {0} {1} on {2}", RemainingTrialDays, days, expireDate);
            } else {
                return "has expired";
            }
        }
    }
    #endregion
}

#endregion
}
