namespace IxriTix
{
    /// <summary>
    /// ACTIVE tokens step and take input; SLEEP tokens wait until a join or their branch wakes them.
    /// </summary>
    public enum TokenState
    {
        ACTIVE,
        SLEEP,
        FINISHED,
        INTRANSIT
    }

    /// <summary>
    /// How the children of one branch run: one of them, all at once, or one after another.
    /// </summary>
    public enum PathState
    {
        SINGLE,
        MULTIPLE,
        ON_THE_TROT
    }
}
