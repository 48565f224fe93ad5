/*
 * Checks that NotifyingList's RemoveAt and RemoveRange remove by position in lists with repeated
 * values, and that each removed element raises Removed once.
 */
using Xunit;

namespace Fax.Suite.Tests.Fax
{
    /// <summary>
    /// NotifyingList (Fax.Collections, and its copy in WelleTec.Tools.Collections) removes by index.
    /// </summary>
    public class NotifyingListTests
    {
        [Fact]
        public void RemoveAtTakesTheElementAtTheIndexNotAnEarlierEqualOne()
        {
            var list = new global::Fax.Collections.NotifyingList<int> { 1, 2, 1, 3, 1 };
            int removed = 0;
            list.Removed += (sender, e) => removed++;
            // Index 2 holds the second 1. Removing the first equal value instead would leave 2, 1,
            // 3, 1.
            list.RemoveAt(2);
            Assert.Equal(new[] { 1, 2, 3, 1 }, list);
            // RemoveRange(2, 2) drops 3 and 1 and raises two more events, three in all.
            list.RemoveRange(2, 2);
            Assert.Equal(new[] { 1, 2 }, list);
            Assert.Equal(3, removed);

            var tools = new WelleTec.Tools.Collections.NotifyingList<int> { 1, 2, 1 };
            tools.RemoveAt(2);
            Assert.Equal(new[] { 1, 2 }, tools);
        }
    }
}
