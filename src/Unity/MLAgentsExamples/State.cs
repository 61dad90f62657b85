/*
 * Enumerates five states numbered 0 to 4, plus Invalid at -1.
 */
namespace Unity.MLAgentsExamples
{
    internal enum State
    {
        Invalid = -1,
        FindMatches = 0,
        ClearMatched = 1,
        Drop = 2,
        FillEmpty = 3,
        WaitForMove = 4
    }
}
