/*
 * Tests the roulette by running frames through Engine and reading the GUI calls recorded in
 * GUI.ThisFrame. Drawn things are picked out by their shape or text: the 4-wide marker, the
 * 80-wide item icons, the title and the countdown label. LootTable.Items is static, so the icon
 * test copies it and restores it afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace PeakCaseMod.Tests
{
    public class RouletteTests
    {
        [Fact]
        public void RouletteFadesInStopsOnTheWinnerShowsTheResultAndFadesOut()
        {
            var log = Game.Load();
            // The built-in white texture is made on first use, so it is not counted.
            int Textures() => Resources.FindObjectsOfTypeAll<Texture2D>().Count(texture => texture != Texture2D.whiteTexture);
            // texturesMost keeps the highest count seen after any frame, not only the count at the
            // end.
            int texturesBefore = Textures(), texturesMost = 0;
            RouletteUI.Instance.ShowRoulette(null);
            string winner = Game.Winner(log);

            var overlayAlphas = new List<float>();
            List<Drawn> result = null;
            Engine.Run(Game.FRAME, () =>
            {
                texturesMost = System.Math.Max(texturesMost, Textures());
                // The first call of each frame is read as the overlay. Its alpha must rise from
                // near 0 to 0.4 and then fall back.
                if (GUI.ThisFrame.Count > 0) overlayAlphas.Add(GUI.ThisFrame[0].color.a);
                // This keeps the first frame that shows the close countdown, which still draws the
                // winner and the marker.
                if (result == null && GUI.ThisFrame.Any(drawn => drawn.text == "Closes in 3 sec...")) result = GUI.ThisFrame.ToList();
                return RouletteUI.Instance.IsActive;
            });

            Assert.True(overlayAlphas.First() < 0.04f);
            Assert.Equal(0.4f, overlayAlphas.Max(), 3);
            Assert.True(overlayAlphas.Last() < 0.04f);
            // No more textures live than one icon for each item name: the marker's are not kept.
            Assert.True(texturesMost - texturesBefore <= LootTable.Items.Count);

            Assert.Equal(new[] { winner, "Closes in 3 sec..." }, result.Where(drawn => drawn.text != null).TakeLast(2).Select(drawn => drawn.text));
            Drawn marker = result.Single(drawn => drawn.rect.width == 4f);
            Assert.Equal((LootTable.ArrowColor.r, LootTable.ArrowColor.g, LootTable.ArrowColor.b), (marker.color.r, marker.color.g, marker.color.b));
            // The strip is the labels whose top lies strictly inside the marker's height. Seven of
            // them must be visible, and the winner must be the one whose box holds the marker's
            // centre.
            var strip = result.Where(drawn => drawn.text != null && drawn.rect.y > marker.rect.y && drawn.rect.y < marker.rect.y + marker.rect.height).ToList();
            Assert.Equal(7, strip.Count);
            float markerX = marker.rect.x + marker.rect.width / 2f;
            Assert.Equal(winner, strip.Single(drawn => drawn.rect.x < markerX && markerX < drawn.rect.x + drawn.rect.width).text);
        }

        [Fact]
        public void WinIsHandedOverOnceAndTheRouletteCloses()
        {
            var log = Game.Load();
            var won = new List<LootItem>();
            RouletteUI.Instance.ShowRoulette(won.Add);

            Engine.Run(Game.FRAME, () => RouletteUI.Instance.IsActive);
            // One more frame after closing confirms that the win is not handed over a second time,
            // so won must hold exactly one item.
            Engine.Frame(Game.FRAME);

            Assert.Equal(Game.Winner(log), won.Single().ItemName);
            Assert.False(RouletteUI.Instance.IsActive);
        }

        [Fact]
        public void FontIsBinggraeElsePangolinElseTheFirstLoadedElseArial()
        {
            Assert.Equal("Binggrae-Bold", FontChosenAmong("Other", "Pangolin-Regular", "Binggrae-Bold"));
            Assert.Equal("Pangolin-Regular", FontChosenAmong("Other", "Pangolin-Regular"));
            Assert.Equal("Other", FontChosenAmong("Other", "Second"));
            Assert.Equal("Arial", FontChosenAmong());
        }

        /// <summary>
        /// This makes fonts with the given names, which FindObjectsOfTypeAll then finds. It opens a
        /// roulette, reads the font of its title label, and checks that the log names that font
        /// after "using".
        /// </summary>
        private static string FontChosenAmong(params string[] loaded)
        {
            var log = Game.Load();
            foreach (string name in loaded) new Font(name);
            RouletteUI.Instance.ShowRoulette(null);
            Engine.Frame(Game.FRAME);

            string chosen = GUI.ThisFrame.First(drawn => drawn.text == "ITEM ROULETTE").style.font.name;
            Assert.Matches($"[Uu]sing .*{chosen}", log.ToString());
            return chosen;
        }

        [Fact]
        public void ItemsShowTheirOwnIconElseAGreyIconKeptPerNameUntilTheRouletteCloses()
        {
            // The table is copied here and restored in finally, so that an assertion that fails
            // leaves the table unchanged for other tests.
            var table = LootTable.Items.ToList();
            try
            {
                var own = new Texture2D(1, 1);
                LootTable.Items.Clear();
                LootTable.Items.Add(new LootItem("Own", 1f) { Icon = own });
                Game.Load();
                Assert.Same(own, IconOfTheNextFrame());

                LootTable.Items[0] = new LootItem("Plain", 1f);
                Texture2D generated = (Texture2D)IconOfTheNextFrame();
                // The grey icon has red 0.4 at pixel 64,64, so it is at least 65 pixels on each
                // side.
                Assert.Equal(0.4f, generated.GetPixel(64, 64).r, 2);
                Engine.Frame(Game.FRAME);
                Assert.Same(generated, GUI.ThisFrame.First(drawn => drawn.rect.width == 80f).texture);

                Engine.Run(Game.FRAME, () => RouletteUI.Instance.IsActive);
                // A later roulette makes a fresh grey icon, so the kept icon does not outlive the
                // roulette.
                Assert.NotSame(generated, IconOfTheNextFrame());
            }
            finally
            {
                LootTable.Items.Clear();
                LootTable.Items.AddRange(table);
            }
        }

        /// <summary>Starts a roulette and gives the one icon that its items show in the first frame.</summary>
        private static Texture IconOfTheNextFrame()
        {
            RouletteUI.Instance.ShowRoulette(null);
            Engine.Frame(Game.FRAME);
            // Distinct().Single() fails unless all 80-wide icons drawn in that frame are one
            // texture.
            return GUI.ThisFrame.Where(drawn => drawn.rect.width == 80f).Select(drawn => drawn.texture).Distinct().Single();
        }

        [Fact]
        public void InstanceIsOneObjectKeptAcrossSceneLoadsAndMadeAnewWhenGone()
        {
            Game.Load();
            RouletteUI roulette = RouletteUI.Instance;

            Engine.LoadScene();
            Assert.Same(roulette, RouletteUI.Instance);

            Object.Destroy(roulette);
            // After Destroy the old object compares equal to null, so Instance must give a new
            // object.
            Assert.NotSame(roulette, RouletteUI.Instance);
        }
    }
}
