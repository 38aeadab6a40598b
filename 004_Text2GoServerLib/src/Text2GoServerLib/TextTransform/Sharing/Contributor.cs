/*
 * Holds one contributor's id, email address, status and counts of corrected words, pronunciation
 * entries and cleanup rules as plain get/set properties with no checks, starting at null and zero.
 */
namespace Text2GoServerLib.TextTransform.Sharing
{
	public class Contributor
	{
		private string mId;
		private string mEmailAddress;
		private ContributorStatus mStatus;
		/// <summary>
		/// The counts are plain ints that any setter can change, with no range check, so negative
		/// values are stored as given.
		/// </summary>
		private int mCorrectWordCount;
		private int mPronEntryCount;
		private int mCleanupRuleCount;

		public Contributor()
		{
		}

		public string Id
		{
			get { return mId; }
			set { mId = value; }
		}
		
		public string EmailAddress
		{
			get { return mEmailAddress; }
			set { mEmailAddress = value; }
		}

		public ContributorStatus Status
		{
			get { return mStatus; }
			set { mStatus = value; }
		}

		public int CorrectWordCount
		{
			get { return mCorrectWordCount; }
			set { mCorrectWordCount = value; }
		}

		public int PronEntryCount
		{
			get { return mPronEntryCount; }
			set { mPronEntryCount = value; }
		}

		public int CleanupRuleCount
		{
			get { return mCleanupRuleCount; }
			set { mCleanupRuleCount = value; }
		}
	}
}
