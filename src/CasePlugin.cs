/*
 * A BepInEx plugin that publishes its logger through a static property and, in each frame where
 * the open-case key goes down while no roulette is active, opens the shared RouletteUI and logs
 * the name of the item won.
 */
using BepInEx;
using BepInEx.Logging;
using UnityEngine;

namespace PeakCaseMod
{
    [BepInPlugin(PLUGIN_GUID, PLUGIN_NAME, PLUGIN_VERSION)]
    public class CasePlugin : BaseUnityPlugin
    {
        public const string PLUGIN_GUID = "com.peakcasemod.case";
        public const string PLUGIN_NAME = "PeakCaseMod";
        public const string PLUGIN_VERSION = "1.0.0";

        /// <summary>The key that opens a case.</summary>
        public const KeyCode OPEN_CASE_KEY = KeyCode.F8;

        public static new ManualLogSource Logger { get; private set; }

        private void Awake()
        {
            Logger = base.Logger;
            Logger.LogInfo($"{PLUGIN_NAME} {PLUGIN_VERSION} loaded. Press {OPEN_CASE_KEY} to open a case.");
        }

        private void Update()
        {
            // The IsActive check ignores a press while a roulette is running, so only one roulette
            // is open at a time.
            if (!Input.GetKeyDown(OPEN_CASE_KEY) || RouletteUI.Instance.IsActive) return;

            RouletteUI.Instance.ShowRoulette(item => Logger.LogInfo($"You won: {item.ItemName}"));
        }
    }
}
