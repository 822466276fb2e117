/*
 * The contract the initializer drives: ordered by PriorityNum, started by Initialize, done once
 * IsInitialized is true.
 */
namespace GalsaNia.Core.Application
{
    public interface IInitializable
    {
        InitPriority Priority { get; }

        int PriorityNum { get; }

        bool IsInitialized { get; }

        void Initialize();

        void DeInitialize();
    }
}
