/*
 * Movement outcomes; the numeric values are Success 0, Canceled 1 and Failed 2.
 */
namespace GalsaNia.Assets.Scripts.Actors
{
    public enum MotionActionResult
    {
        Success = 0,
        Failed = 2,
        Canceled = 1
    }
}
