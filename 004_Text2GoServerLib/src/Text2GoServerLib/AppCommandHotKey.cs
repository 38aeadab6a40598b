/*
 * Represents one keyboard shortcut bound to a command id: a key code plus four modifier flags. The
 * flags are turned into a Win32 modifier bitmask and a readable "Ctrl+Alt+..." description. The
 * class checks whether the combination is usable as a hotkey and compares hotkeys. Equals needs
 * both the same command id and the same combination, and the hash comes from ToString, which holds
 * both.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace Text2GoServerLib
{
	[Serializable]
	public class AppCommandHotKey
	{
		#region Private Members

		/// <summary>
		/// These flag values are the ones Win32 RegisterHotKey takes. Win32Modifiers ORs them
		/// together from the four boolean fields.
		/// </summary>
		const int MOD_ALT = 0x0001;
		const int MOD_CONTROL = 0x0002;
		const int MOD_SHIFT = 0x0004;
		const int MOD_WIN = 0x0008;

		string mCmdId;

		private Keys mKey;
		private bool mIsAltEnabled;
		private bool mIsCtrlEnabled;
		private bool mIsShiftEnabled;
		private bool mIsWindowsEnabled;

		#endregion

		#region Constructors

		public AppCommandHotKey()
		{
		}

		public AppCommandHotKey(string cmdId, bool isAltEnabled, bool isCtrlEnabled, bool isShiftEnabled,bool isWindowsEnabled, Keys key)
		{
			mCmdId = cmdId;
			mIsAltEnabled = isAltEnabled;
			mIsCtrlEnabled = isCtrlEnabled;
			mIsShiftEnabled = isShiftEnabled;
			mIsWindowsEnabled = isWindowsEnabled;

			//strip away modifier keys:
			mKey = key & Keys.KeyCode;
			
			// A bare modifier key (ControlKey, ShiftKey, Menu for Alt, or a Windows key) is stored
			// as None. A combination of only modifiers therefore never counts as having a key, and
			// IsValid reports false for it.
			if (mKey == Keys.ControlKey 
				|| mKey == Keys.ShiftKey 
				|| mKey == Keys.Menu
				|| mKey == Keys.LWin
				|| mKey == Keys.RWin)
			{
				mKey = Keys.None;
			}
		}

		#endregion

		#region Public Properties

		public string CommandId
		{
			get { return mCmdId; }
			set { mCmdId = value; }
		}

		public Keys Key
		{
			get { return mKey; }
			set { mKey = value; }
		}

		public int Win32Modifiers
		{
			get
			{
				// Each enabled flag adds its bit, so Ctrl+Shift gives 0x0002 | 0x0004 = 0x0006,
				// and no modifiers gives 0.
				int modifiers = 0;
				if (mIsAltEnabled)
					modifiers |= MOD_ALT;
				if (mIsCtrlEnabled)
					modifiers |= MOD_CONTROL;
				if (mIsShiftEnabled)
					modifiers |= MOD_SHIFT;
				if (mIsWindowsEnabled)
					modifiers |= MOD_WIN;
				return modifiers;
			}
		}

		public bool IsAltEnabled
		{
			get { return mIsAltEnabled; }
			set { mIsAltEnabled = value; }
		}

		public bool IsCtrlEnabled
		{
			get { return mIsCtrlEnabled; }
			set { mIsCtrlEnabled = value; }
		}

		public bool IsShiftEnabled
		{
			get { return mIsShiftEnabled; }
			set { mIsShiftEnabled = value; }
		}

		public bool IsWindowsEnabled
		{
			get { return mIsWindowsEnabled; }
			set { mIsWindowsEnabled = value; }
		}

		public string Description
		{
			get
			{
				// The modifiers are always listed in the order Ctrl, Alt, Shift, Win, whatever
				// order they were set in. For example, Ctrl and Shift with key F5 gives
				// "Ctrl+Shift+F5".
				StringBuilder builder = new StringBuilder();

				if (mIsCtrlEnabled)
					builder.Append("Ctrl+");

				if (mIsAltEnabled)
					builder.Append("Alt+");

				if (mIsShiftEnabled)
					builder.Append("Shift+");

				if (mIsWindowsEnabled)
					builder.Append("Win+");

				if (mKey != Keys.None)
					builder.Append(mKey.ToString());
				else if(builder.Length > 0)
					builder.Remove(builder.Length - 1, 1); //Remove the trailing separator at the end of the hotkey instructions.

				return builder.ToString();
			}
		}

		public bool IsValid
		{
			get
			{							
				//valid hotkeys have a key, and at least one modifier besides shift unless the key is F1 (0x70) or above
				if (mKey == Keys.None)
					return false;
				else if (!IsAltEnabled && !IsCtrlEnabled && !IsWindowsEnabled)
				{
					// Without Alt, Ctrl or Win, only keys at or above 0x70 pass. Shift+F2 is
					// valid, but Shift+A (0x41) or a bare A is rejected.
					if ((int)mKey < 0x70)
						return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Returns true if this hot key reserves the same combination of alt, ctrl, shift, win, and of the same key
		/// </summary>
		/// <returns>True if the two hot keys use the same modifiers and key</returns>
		public bool IsSameHotKey(AppCommandHotKey hotkey)
		{
			//match ctrl, alt, shift, win, and key
			if (mIsAltEnabled == hotkey.IsAltEnabled &&
				mIsCtrlEnabled == hotkey.IsCtrlEnabled &&
				mIsShiftEnabled == hotkey.IsShiftEnabled &&
				mIsWindowsEnabled == hotkey.IsWindowsEnabled &&
				mKey == hotkey.Key)
				return true;
			else
				return false;			
		}

		/// <summary>
		/// The comparison depends on order and goes position by position. Two null lists are equal,
		/// a single null list is unequal, and lists of different lengths are unequal without
		/// looking at items.
		/// </summary>
		public static bool IsHotKeyListEqual(List<AppCommandHotKey> lhs, List<AppCommandHotKey> rhs)
		{
			if ((lhs == null) && (rhs == null))
				return true;

			if ((lhs == null) || (rhs == null))
				return false;

			//compare item by item:
			bool isEqual; 
			
			isEqual = (lhs.Count == rhs.Count);

			if (isEqual)
			{
				for (int i = 0; i < rhs.Count; i++)
				{
					if (!Equals(lhs[i], rhs[i]))
					{
						isEqual = false;
						break;
					}
				}
			}
			return isEqual;
		}

		/// <summary>
		/// IsSameHotKey ignores the command id, so two commands on the same combination match there
		/// but are unequal here.
		/// </summary>
		public override bool Equals(object obj)
		{
			AppCommandHotKey other = obj as AppCommandHotKey;
			if (other == null)
				return false;

			if (mCmdId == other.CommandId)
				return IsSameHotKey(other);

			return false;
		}

		public override string ToString()
		{
			return string.Format("{0} - {1}", mCmdId, Description);
		}

		/// <summary>
		/// Equal hotkeys share the command id, flags and key, so they produce the same ToString
		/// text and therefore the same hash.
		/// </summary>
		public override int GetHashCode()
		{
			return ToString().GetHashCode();	
		}

		#endregion
	}
}
