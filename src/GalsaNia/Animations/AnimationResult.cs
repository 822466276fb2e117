namespace GalsaNia.Animations
{
    /// <summary>
    /// How an animation request ended. FINISHED: the queued clip has played. GOAL_REACHED: the
    /// requested activity or visual state is shown; Complete names the same outcome. ABORTED:
    /// the clip was dropped before it had played.
    /// </summary>
    public enum AnimationResult
    {
        FINISHED,
        GOAL_REACHED,
        ABORTED,
        Complete = GOAL_REACHED
    }
}
