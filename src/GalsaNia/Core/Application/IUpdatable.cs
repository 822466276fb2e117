namespace GalsaNia.Core.Application
{
    public interface IUpdatable
    {
        void SetUpdater(IUpdater updater);

        // Returning false takes the updatable off the updater.
        bool TimedUpdate(float dtime);
    }
}
