namespace mivilix
{
    /// <summary>
    /// The stages of a race, for the race scene and for each car: held on the grid, counting down,
    /// racing, and done.
    /// </summary>
    public enum RaceState
    {
        PRE_START,
        COUNTDOWN,
        RACING,
        FINISHED
    }
}
