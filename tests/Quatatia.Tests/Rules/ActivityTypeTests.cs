/*
 * Checks the two matching rules of activity lists. IsMet wants at least one shared activity,
 * IsMetCompletely wants every required one, and an empty or NONE requirement is met by anything,
 * even null.
 */
using GalsaNia.Quatatia.Modules.Items.Equipment.Tools;
using Xunit;

namespace Quatatia.Tests.Rules
{
    // A working place's required activities against what an employee's tools give.
    public class ActivityTypeTests
    {
        private static readonly ActivityType Hunt = new ActivityType("hunt");
        private static readonly ActivityType Farm = new ActivityType("farm");

        [Fact]
        public void NoRequirementIsAlwaysMet()
        {
            Assert.True(ActivityTypeExtensions.IsMet(null, null));
            Assert.True(ActivityType.NONE.AsList().IsMet(new[] { Hunt }));
            Assert.True(ActivityType.NONE.AsList().IsMetCompletely(null));
        }

        [Fact]
        public void IsMetNeedsOneSharedActivityAndIsMetCompletelyNeedsAll()
        {
            // A new ActivityType("hunt") counts as Hunt, so activities match by value, not by
            // instance.
            var required = new[] { new ActivityType("hunt"), Farm };
            Assert.True(required.IsMet(new[] { Hunt }));
            Assert.False(required.IsMetCompletely(new[] { Hunt }));
            Assert.True(required.IsMetCompletely(new[] { Farm, Hunt }));
            // With a real requirement, null or empty tools meet nothing.
            Assert.False(required.IsMet(null));
            Assert.False(required.IsMet(new ActivityType[0]));
        }
    }
}
