/*
 * Integer code constants grouped as options, modes and levels, plus a description taken from
 * Strings.PayloadLoader. Several names share a value, such as OptionFirst and OptionSecond at 1,
 * and ModeStart and ModeNone at 0, so a code cannot be mapped back to a single name.
 */
using System.Runtime.CompilerServices;
using System;

namespace Text2GoInternal {
    internal static class StatusCodes {
        private const string Version = "1.0.2";

        public const int
            OptionNone = 0,
            OptionFirst = 1,
            OptionLast = 9;

        public const int
            OptionInvalid = -1;

        public const int
            OptionSecond = 1,
            OptionThird = 2;

        public const int
            ModeStart = 0,
            ModeNone = 0,
            ModeFirst = 1,
            ModeSecond = 2,
            ModeThird = 3,
            ModeFourth = 4;

        public const int
            LevelNone = 0,
            LevelLow = 1,
            LevelHigh = 2;

        /// <summary>
        /// The negative levels form a separate range from -1 down to -6, apart from the
        /// non-negative LevelNone through LevelHigh.
        /// </summary>
        public const int
            LevelUnknown = -1,
            LevelError = -2,
            LevelFatal = -3,
            LevelCritical = -4,
            LevelAbort = -5,
            LevelMax = -6;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetDescription() {
            return Strings.PayloadLoader.LoadDecryptedString(31196);
        }
    }
}
