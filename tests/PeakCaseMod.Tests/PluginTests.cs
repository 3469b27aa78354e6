/*
 * Drives the plugin frame by frame through Engine and reads the log that Game.Load returns:
 * loading must set the static logger, and the open key must start a roulette only when none is
 * active.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace PeakCaseMod.Tests
{
    public class PluginTests
    {
        [Fact]
        public void LoadingThePluginSetsItsLogger()
        {
            var log = Game.Load();

            Assert.Equal(CasePlugin.PLUGIN_NAME, CasePlugin.Logger.SourceName);
            Assert.Contains("PeakCaseMod: PeakCaseMod 1.0.0 loaded", log.ToString());
        }

        [Fact]
        public void KeyOpensOneRouletteAtATimeAndThePluginLogsTheWin()
        {
            var log = Game.Load();

            Engine.Frame(Game.FRAME, CasePlugin.OPEN_CASE_KEY);
            Assert.True(RouletteUI.Instance.IsActive);
            string winner = Game.Winner(log);
            // A second press while the roulette runs must be dropped, so the log still shows one
            // start.
            Engine.Frame(Game.FRAME, CasePlugin.OPEN_CASE_KEY);
            Assert.Single(Regex.Matches(log.ToString(), "Roulette started"));

            Engine.Run(Game.FRAME, () => RouletteUI.Instance.IsActive);
            Assert.Single(Regex.Matches(log.ToString(), $"You won: {winner}\n"));

            Engine.Frame(Game.FRAME, CasePlugin.OPEN_CASE_KEY);
            Assert.Equal(2, Regex.Matches(log.ToString(), "Roulette started").Count);
        }
    }
}
