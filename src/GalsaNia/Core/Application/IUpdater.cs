/*
 * Keeps updatables and passes each Update's time step to them.
 */
namespace GalsaNia.Core.Application
{
    public interface IUpdater
    {
        void AddUpdatable(IUpdatable updatable);

        void Update(float dtime);
    }
}
