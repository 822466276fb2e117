/*
 * An effect that starts and reports completion through a callback set beforehand.
 */
namespace GalsaNia.Quatatia.Modules.Effects.Interfaces 
{
    public delegate void OnEffectDone ();

    public interface IEffect
    {
        void Start ();

        void SetOnDoneCallback (OnEffectDone onDone);
    }
}
