using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Commands;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.MaterialSupplier;
using Quatatia.Modules.Boost;
using Quatatia.Tests.Support;
using Xunit;

namespace Quatatia.Tests.Jobs
{
    [Collection(StartedGameCollection.Name)]
    public class CaveTests
    {
        private readonly StartedGame _game;

        public CaveTests(StartedGame game)
        {
            _game = game;
        }

        // Job 40: a boost reward (as paintings and events grant them) shortens the work at its kind
        // of working place: a boost of 0.2 leaves 0.8 of the time to an employee sent to a supplier.
        [Fact]
        public void ABoostRewardSpeedsUpItsKindOfWorkingPlace()
        {
            var boosts = _game.Get<IBoostManager>();
            float before = boosts.GetBoostForWorkingPlace(WorkingPlaceType.MATERIAL_SUPPLIER);
            var boost = new VOReward { Type = RewardType.Boost, Params = new Dictionary<string, string> { { "boost_type", "material_supplier" }, { "factor", "0.2" } } };
            _game.Get<IRewardManager>().GrantRewards(new List<VOReward> { boost });
            Assert.Equal(before * 0.8f, boosts.GetBoostForWorkingPlace(WorkingPlaceType.MATERIAL_SUPPLIER), 4);
            Assert.Equal(1f, boosts.GetBoostForWorkingPlace(WorkingPlaceType.FIELD));

            var own = _game.Get<IInstanceManager>().Own;
            var employee = own.EntityManager.GetEntitiesOfType(GameEntityTypeStone.EMPLOYEES).Select(e => e.GetModule<EmployeeDataProvider>()).First(e => !e.IsAssigned);
            var supplier = own.EntityManager.GetEntities().Select(e => e.GetModule<MaterialSupplierDataProvider>())
                .First(m => m != null && m.Data.quarries_left > 0 && m.Owner.GetModule<WorkingPlaceAssignmentModule>().CouldAccept(employee) == HasJobResultType.Accept);
            var place = supplier.Owner.GetModule<WorkingPlaceAssignmentModule>();
            place.Assign(employee);
            float boosted = supplier.Template.QuarryDuration * supplier.Data.quarries_left * before * 0.8f / supplier.WorkingPlaceData.WorkBonus;
            Assert.InRange(supplier.WorkingPlaceData.CompletionTime.GetRemainingSeconds(), boosted - 1, boosted + 1);

            _game.RunUntil(() => Employee(employee)["working_place_id"] != null);
            new UnassignEmployeeCommand(place, employee).Execute();
            _game.RunUntil(() => Employee(employee)["working_place_id"] == null);
        }

        private System.Text.Json.Nodes.JsonNode Employee(EmployeeDataProvider employee)
        {
            return _game.Server.State.Park["employees"].AsArray().First(e => (string)e["_id"] == employee.Id);
        }
    }
}
