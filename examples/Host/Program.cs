// Does the host's part: loads the plugin as the loader does, presses its key once as the player
// would, and runs the engine stand-in's frames at 60 a second until the roulette has closed.
using System;
using System.Linq;
using PeakCaseMod;
using UnityEngine;

const float FRAME = 1f / 60f;

new GameObject("Plugins").AddComponent<CasePlugin>();
Engine.Frame(FRAME, CasePlugin.OPEN_CASE_KEY);

bool printed = false;
Engine.Run(FRAME, () =>
{
    var texts = GUI.ThisFrame.Where(drawn => drawn.text != null).Select(drawn => drawn.text).ToList();
    if (!printed && texts.Any(text => text.StartsWith("Closes in")))
    {
        printed = true;
        Console.WriteLine("On screen: " + string.Join(" | ", texts));
    }
    return RouletteUI.Instance.IsActive;
});
