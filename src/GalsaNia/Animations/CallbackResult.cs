namespace GalsaNia.Animations
{
    /// <summary>
    /// What an AnimationCompleteCallback gets: how the request ended and the additional info the
    /// requester passed along (e.g. the state to switch to).
    /// </summary>
    public class CallbackResult
    {
        public CallbackResult(AnimationResult animResult, string additionalInfo)
        {
            AnimResult = animResult;
            AdditionalInfo = additionalInfo;
        }

        public AnimationResult AnimResult { get; private set; }

        public string AdditionalInfo { get; private set; }
    }
}
