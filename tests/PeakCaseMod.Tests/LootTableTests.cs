/*
 * Checks by sampling that LootTable.RollItem returns each item of LootTable.Items at a rate within
 * 0.02 of its share of the total weight, over 20000 rolls.
 */
using System.Linq;
using Xunit;

namespace PeakCaseMod.Tests
{
    public class LootTableTests
    {
        [Fact]
        public void RollItemGivesItemsOfTheTableInProportionToTheirWeight()
        {
            const int ROLLS = 20000;
            var counts = LootTable.Items.ToDictionary(item => item, item => 0);
            for (int i = 0; i < ROLLS; i++) counts[LootTable.RollItem()]++;

            float totalWeight = LootTable.Items.Sum(item => item.Weight);
            Assert.All(LootTable.Items, item => Assert.InRange(counts[item] / (float)ROLLS - item.Weight / totalWeight, -0.02f, 0.02f));
        }
    }
}
