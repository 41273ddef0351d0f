/*
 * Names the five states of a link; Closed is the default value, 0.
 */
namespace SolteRex
{
    public enum LinkState
    {
        Closed,
        Opened,
        Listen,
        Opening,
        Closing
    }
}
