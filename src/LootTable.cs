using System.Collections.Generic;
using UnityEngine;

namespace PeakCaseMod
{
    public static class LootTable
    {
        /// <summary>The colour of the roulette's marker.</summary>
        public static Color ArrowColor = new Color(1f, 0.25f, 0.25f, 1f);

        public static readonly List<LootItem> Items = new List<LootItem>
        {
            new LootItem("Rope", 30f),
            new LootItem("Bandages", 25f),
            new LootItem("Energy Drink", 20f),
            new LootItem("Flare", 15f),
            new LootItem("Compass", 8f),
            new LootItem("Magic Bean", 2f),
        };

        private static readonly System.Random _random = new System.Random();

        /// <summary>Picks one item at random, in proportion to its weight.</summary>
        public static LootItem RollItem()
        {
            float totalWeight = 0f;
            foreach (LootItem item in Items) totalWeight += item.Weight;

            float roll = (float)_random.NextDouble() * totalWeight;
            foreach (LootItem item in Items)
            {
                roll -= item.Weight;
                if (roll < 0f) return item;
            }

            // Rounding can leave the roll at the very end of the range.
            return Items[Items.Count - 1];
        }
    }
}
