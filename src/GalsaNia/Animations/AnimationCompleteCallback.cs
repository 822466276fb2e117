/*
 * Signature for handlers that receive a CallbackResult and return nothing.
 */
namespace GalsaNia.Animations
{
    public delegate void AnimationCompleteCallback(CallbackResult result);
}
