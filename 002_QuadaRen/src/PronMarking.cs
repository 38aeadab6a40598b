/*
 * Defines the states for checking a pronunciation marking and for a new pronunciation being
 * edited.
 */
namespace QuadaRen
{
    /// <summary>
    /// The state of a pronunciation marking.
    /// </summary>
    public enum PronCheckState
    {
        /// <summary>
        /// Each value is a distinct power of two, so each state uses one bit.
        /// </summary>
        New = 1,
        Misspelt = 2,
        CorrectlySpelt = 4,
        CorrectedPron = 8,
        CorrectPron = 16,
        /// <summary>
        /// Sets of the states above, passed as the check dialog's filter.
        /// </summary>
        all = New | Misspelt | CorrectlySpelt | CorrectedPron | CorrectPron,
        Failed = New | Misspelt,
        Passed = CorrectlySpelt | CorrectedPron | CorrectPron,
        SelectedTextOnly = CorrectedPron
    }

    /// <summary>
    /// State for a new pronunciation being edited.
    /// </summary>
    public enum PronNewState
    {
        Unchecked,
        Correct,
        Incorrect
    }
}
