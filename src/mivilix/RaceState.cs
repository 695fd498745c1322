/*
 * The phases of one race, from before the start to finished.
 */
namespace mivilix
{
    public enum RaceState
    {
        PRE_START,
        COUNTDOWN,
        RACING,
        FINISHED
    }
}
