using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;

namespace GalsaNia.Quatatia.Modules.Jobs
{
    /// <summary>
    /// Reports whether work of the given activity types is available.
    /// </summary>
    public interface IJobProvider
    {
        HasJobResultType HasJob(IEnumerable<ActivityType> jobType);

        //return true if visualization was started --> frees work need bit if visualizing fails
        bool VisualizeCause(HasJobResultType cause, GameEntity employee, IMessageBus bus);
    }
}
