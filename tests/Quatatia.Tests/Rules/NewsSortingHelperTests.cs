/*
 * Checks that NewsSortingHelper reorders a collection of news groups in place by start time, and
 * that it splits a list into per-category lists keyed by CategoryId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvario.Modules.NewsLetter.Model;
using Xunit;

namespace Quatatia.Tests.Rules
{
    // The newsletter orders its groups by start date and files them under their category.
    public class NewsSortingHelperTests
    {
        private static NewsGroupData Group(int day, object category)
        {
            // The Id repeats the day, so the asserts can read the order straight from the ids.
            return new NewsGroupData { Id = day, StartTime = new DateTime(2026, 1, day), CategoryId = category };
        }

        [Fact]
        public void SortsByStartDateBothWays()
        {
            ICollection<INewsGroupData> groups = new List<INewsGroupData> { Group(5, "a"), Group(1, "a"), Group(9, "b") };
            // The sort works on the passed collection itself; its result is seen by reading groups
            // again.
            NewsSortingHelper.SortNewsGroupsByDate(groups, NewsSortingHelper.SortingMode.Descending);
            Assert.Equal(new object[] { 9, 5, 1 }, groups.Select(g => g.Id));
            NewsSortingHelper.SortNewsGroupsByDate(groups, NewsSortingHelper.SortingMode.Ascending);
            Assert.Equal(new object[] { 1, 5, 9 }, groups.Select(g => g.Id));
        }

        [Fact]
        public void GroupsByCategory()
        {
            var byCategory = NewsSortingHelper.SortNewsGroupsByCategories(new List<INewsGroupData> { Group(5, "a"), Group(1, "a"), Group(9, "b") });
            // Keys are the CategoryId values, here "a" with two groups and "b" with one.
            Assert.Equal(2, byCategory["a"].Count);
            Assert.Single(byCategory["b"]);
        }
    }
}
