using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in's state is static, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PeakCaseMod.Tests
{
    internal static class Game
    {
        public const float FRAME = 1f / 60f;

        /// <summary>
        /// Starts a new game with no game objects or fonts loaded, loads the plugin as the loader
        /// does and gives what is logged from then on. Textures, the built-in white one too, stay.
        /// </summary>
        public static StringWriter Load()
        {
            foreach (Object obj in Resources.FindObjectsOfTypeAll<Object>())
                if (!(obj is Texture)) Object.Destroy(obj);
            var log = new StringWriter();
            Console.SetOut(log);
            new GameObject("Plugins").AddComponent<CasePlugin>();
            return log;
        }

        /// <summary>The winner that the last roulette announced when it started.</summary>
        public static string Winner(StringWriter log) =>
            Regex.Match(log.ToString(), "Winner: (.+)", RegexOptions.RightToLeft).Groups[1].Value.Trim();
    }
}
