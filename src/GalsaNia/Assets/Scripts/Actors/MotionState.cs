/*
 * Phases an actor's movement or animation can be in, with Idle as zero.
 */
namespace GalsaNia.Assets.Scripts.Actors
{
    public enum MotionState
    {
        Idle,
        StartWalk,
        Walk,
        StartTurnAround,
        StandTurn,
        StartStandTurn,
        TurnAround,
        Stop,
        PlayAnimation
    }
}
