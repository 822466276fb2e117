namespace GalsaNia.Animations
{
    /// <summary>
    /// The life of an AutoAnimationPlaybackItem: waiting in the queue, on screen, done, or aborted
    /// (Stoped).
    /// </summary>
    public enum AutoAnimationPlaybackState
    {
        Queued,
        Playing,
        Finished,
        Stoped
    }
}
