using UnityEngine;

namespace PeakCaseMod
{
    public class LootItem
    {
        public string ItemName { get; }

        /// <summary>
        /// The item's own art, or null when it has none; RouletteUI then draws a generated icon.
        /// </summary>
        public Texture2D Icon { get; set; }

        /// <summary>How often LootTable.RollItem gives this item, relative to the others.</summary>
        public float Weight { get; }

        public LootItem(string itemName, float weight)
        {
            ItemName = itemName;
            Weight = weight;
        }
    }
}
