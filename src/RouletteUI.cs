/*
 * Draws a timed, full-screen item roulette with Unity's immediate-mode GUI and passes a pre-rolled
 * winning item to a callback when the panel closes. A caller gets the lazily created component
 * through Instance and calls ShowRoulette, which fills the item strip, picks the winner and
 * records the start time. Each OnGUI call then works out the current phase from Time.time against
 * the stored timestamps: fade in, pause, scroll, result display and fade out. When the fade-out
 * reaches zero alpha, the callback runs and CloseRoulette resets the timestamps and destroys the
 * generated fallback icons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PeakCaseMod
{
    public class RouletteUI : MonoBehaviour
    {
        /// <summary>
        /// Backing field for Instance; it stays null until the first access creates the host
        /// GameObject.
        /// </summary>
        private static RouletteUI _instance;

        public bool IsActive => _isActive;
        /// <summary>
        /// When false, OnGUI returns at once and nothing is drawn, so this flag alone hides the
        /// panel between runs.
        /// </summary>
        private bool _isActive = false;

        private Font _peakFont = null;
        private bool _fontLoaded = false;

        private readonly List<LootItem> _rouletteItems = new List<LootItem>();
        private LootItem _wonItem;
        private Action<LootItem> _onItemWon;

        /// <summary>
        /// Timestamps in Time.time seconds, with -1 meaning "not reached yet"; OnGUI fills in the
        /// result and close marks the first frame each phase begins, and CloseRoulette puts all
        /// three back to -1.
        /// </summary>
        private float _phaseStartTime = -1f;
        private float _showResultTime = -1f;
        private float _closeStartTime = -1f;

        /// <summary>
        /// Horizontal scroll of the strip in pixels: 0 shows item 0 at the left edge, and each
        /// ITEM_WIDTH step moves the view one item along.
        /// </summary>
        private float _scrollOffset = 0f;
        private float _targetScrollOffset = 0f;
        /// <summary>
        /// Shared fade factor from 0 to 1, set once per OnGUI call and multiplied into every colour
        /// drawn, including inside DrawStyledBox.
        /// </summary>
        private float _uiAlpha = 0f;

        /// <summary>
        /// Phase lengths in seconds: the strip starts scrolling at 0.4 + 1.0 = 1.4 s and stops at
        /// 4.4 s, after which the result shows for 3 s and the fade-out lasts 0.4 s.
        /// </summary>
        private const float FADE_IN_DURATION = 0.4f;
        private const float WAIT_DURATION = 1.0f;
        private const float ROLL_DURATION = 3.0f;
        private const float RESULT_DURATION = 3.0f;
        private const float FADE_OUT_DURATION = 0.4f;

        /// <summary>
        /// Five 140-pixel slots make up the 700-pixel roulette window, so the centre marker at 350
        /// px falls in the middle of the third slot.
        /// </summary>
        private const float ITEM_WIDTH = 140f;
        private const float ITEM_HEIGHT = 200f;
        private const int VISIBLE_ITEMS = 5;

        public static RouletteUI Instance
        {
            get
            {
                // The GameObject is created on first access and marked DontDestroyOnLoad, so the
                // single instance survives scene changes.
                if (_instance == null)
                {
                    var go = new GameObject("PeakCaseRouletteUI");
                    _instance = go.AddComponent<RouletteUI>();
                    UnityEngine.Object.DontDestroyOnLoad(go);
                }

                return _instance;
            }
        }

        private void LoadPeakFont()
        {
            if (_fontLoaded) return;

            // The flag is set before searching, so the lookup runs once per instance even if it
            // ends on a fallback.
            _fontLoaded = true;

            // Try to find PEAK's main font
            Font[] allFonts = Resources.FindObjectsOfTypeAll<Font>();
            // Resources.FindObjectsOfTypeAll also returns loaded assets that are not in a scene,
            // which is how the game's own fonts can be found here.
            CasePlugin.Logger.LogInfo($"[RouletteUI] Found {allFonts.Length} fonts in game");

            // Look for specific PEAK fonts
            foreach (Font font in allFonts)
            {
                if (font == null) continue;

                // PEAK uses Binggrae font for titles
                if (font.name.Contains("Binggrae"))
                {
                    _peakFont = font;
                    CasePlugin.Logger.LogInfo($"[RouletteUI] Using PEAK font: {font.name}");
                    break;
                }
            }

            // Fallback to Pangolin
            if (_peakFont == null)
            {
                foreach (Font font in allFonts)
                {
                    if (font == null) continue;
                    if (font.name.Contains("Pangolin"))
                    {
                        _peakFont = font;
                        CasePlugin.Logger.LogInfo($"[RouletteUI] Using fallback font: {font.name}");
                        break;
                    }
                }
            }

            // Ultimate fallback to first available font
            if (_peakFont == null && allFonts.Length > 0)
            {
                // Third choice: whatever font the search returned first, with no name check.
                _peakFont = allFonts[0];
                CasePlugin.Logger.LogInfo($"[RouletteUI] Using first available font: {_peakFont.name}");
            }

            // If no fonts found at all, use Unity's built-in
            if (_peakFont == null)
            {
                // Last resort when the game has no loaded fonts at all: an OS Arial font at size
                // 24.
                _peakFont = Font.CreateDynamicFontFromOSFont("Arial", 24);
                CasePlugin.Logger.LogWarning("[RouletteUI] No fonts found, using Arial");
            }
        }

        /// <summary>
        /// Starts or restarts a run: it resets all timing and scroll state, so a call while a
        /// roulette is already showing begins a new one and replaces the previous callback.
        /// </summary>
        public void ShowRoulette(Action<LootItem> onItemWon)
        {
            _onItemWon = onItemWon;
            _isActive = true;
            _wonItem = null;
            _phaseStartTime = Time.time;
            _showResultTime = -1f;
            _closeStartTime = -1f;
            _scrollOffset = 0f;
            _uiAlpha = 0f;

            // Generate roulette items
            _rouletteItems.Clear();
            // Items 0–19 are filler rolls shown before the winner.
            for (int i = 0; i < 20; i++)
            {
                _rouletteItems.Add(LootTable.RollItem());
            }

            // Pre-select winner
            _wonItem = LootTable.RollItem();
            // The winner is always added at index 20, which is the winnerIndex used for the scroll
            // target below.
            _rouletteItems.Add(_wonItem);

            // Add more items after winner for smooth ending
            for (int i = 0; i < 10; i++)
            {
                // Ten trailing items give 31 in total, so slots to the right of the winner still
                // have items to draw when the strip stops.
                _rouletteItems.Add(LootTable.RollItem());
            }

            // Calculate final position to center the winner
            int winnerIndex = 20; // Position for centering
            // (20 − 2) × 140 = 2520 px. At that offset firstIndex is 18 and startX is 0, so item
            // 20 sits in slot 2, which spans 280–420 px and is centred on the 350 px marker.
            _targetScrollOffset = (winnerIndex - 2) * ITEM_WIDTH; // Center on third visible slot

            CasePlugin.Logger.LogInfo($"[RouletteUI] Roulette started. Winner: {_wonItem.ItemName}");
        }

        private void OnGUI()
        {
            if (!_isActive) return;

            // Load font on first GUI call
            if (!_fontLoaded)
            {
                // The font is loaded here rather than in ShowRoulette, so the lookup happens
                // inside the GUI pass on the first visible frame.
                LoadPeakFont();
            }

            // All phase decisions come from this single time since ShowRoulette, so no per-frame
            // state machine has to be advanced.
            float elapsed = Time.time - _phaseStartTime;

            // Calculate UI alpha (fade in/out)
            if (elapsed < FADE_IN_DURATION)
            {
                // For example, at 0.2 s the alpha is 0.2 / 0.4 = 0.5.
                _uiAlpha = Mathf.Clamp01(elapsed / FADE_IN_DURATION);
            }
            else if (elapsed < FADE_IN_DURATION + WAIT_DURATION)
            {
                _uiAlpha = 1f;
            }
            else if (elapsed < FADE_IN_DURATION + WAIT_DURATION + ROLL_DURATION)
            {
                _uiAlpha = 1f;
            }
            else if (_showResultTime < 0)
            {
                // Start showing result
                _showResultTime = Time.time;
                // This branch runs on the first call after 4.4 s: it stamps the result start that
                // the result section and the countdown depend on.
                _uiAlpha = 1f;
                CasePlugin.Logger.LogInfo($"[RouletteUI] Won item: {_wonItem.ItemName}");
            }
            else
            {
                float resultElapsed = Time.time - _showResultTime;

                // While the result is showing, alpha stays at 1; the first call after 3 s stamps
                // _closeStartTime, and the fade is computed from the following call onward.
                if (resultElapsed < RESULT_DURATION)
                {
                    _uiAlpha = 1f;
                }
                else if (_closeStartTime < 0)
                {
                    // Start closing
                    _closeStartTime = Time.time;
                }
                else
                {
                    float closeElapsed = Time.time - _closeStartTime;
                    // For example, 0.1 s into closing gives alpha 1 − 0.25 = 0.75; it reaches 0 at
                    // 0.4 s.
                    _uiAlpha = 1f - Mathf.Clamp01(closeElapsed / FADE_OUT_DURATION);

                    if (_uiAlpha <= 0f)
                    {
                        CasePlugin.Logger.LogInfo($"[RouletteUI] Auto close. Giving: {_wonItem.ItemName}");
                        // The callback runs before CloseRoulette clears _wonItem, and the early
                        // return skips drawing on this final call.
                        _onItemWon?.Invoke(_wonItem);
                        CloseRoulette();
                        return;
                    }
                }
            }

            // Apply UI alpha to all drawing
            GUI.color = new Color(1f, 1f, 1f, _uiAlpha);

            // Draw background overlay
            GUI.color = new Color(0f, 0f, 0f, 0.4f * _uiAlpha);
            // A 40%-black full-screen overlay, also scaled by the fade alpha.
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.whiteTexture);
            GUI.color = new Color(1f, 1f, 1f, _uiAlpha);

            // Main container with PEAK-style design
            float containerWidth = 800f;
            float containerHeight = 500f;
            // An 800×500 panel centred on the screen; with a 1920×1080 screen it sits at (560,
            // 290).
            float containerX = (Screen.width - containerWidth) / 2f;
            float containerY = (Screen.height - containerHeight) / 2f;

            // Draw container background with border
            DrawStyledBox(new Rect(containerX, containerY, containerWidth, containerHeight),
                PEAK_BG_COLOR, PEAK_BORDER_COLOR, 3f);

            // Title with PEAK font
            GUIStyle titleStyle = new GUIStyle(GUI.skin.label)
            {
                font = _peakFont,
                fontSize = 42,
                alignment = TextAnchor.MiddleCenter,
                fontStyle = FontStyle.Bold,
                normal = { textColor = PEAK_ACCENT_COLOR }
            };

            GUI.Label(new Rect(containerX, containerY + 15, containerWidth, 60), "ITEM ROULETTE", titleStyle);

            // Roulette container
            float rouletteY = containerY + 90;
            float rouletteWidth = 700f;
            // The 700-pixel strip is centred in the 800-pixel panel, starting 50 px in from the
            // panel's left edge.
            float rouletteX = containerX + (containerWidth - rouletteWidth) / 2f;

            // Draw roulette background strip
            DrawStyledBox(new Rect(rouletteX - 10, rouletteY - 10, rouletteWidth + 20, 220),
                new Color(0.1f, 0.15f, 0.2f, 0.8f), PEAK_BORDER_COLOR, 2f);

            // Calculate scroll animation
            float rollStart = _phaseStartTime + FADE_IN_DURATION + WAIT_DURATION;
            float rollElapsed = Time.time - rollStart;
            // Scrolling only advances between 1.4 s and 4.4 s; outside that window the offset
            // stays where it last was.
            bool isRolling = rollElapsed > 0f && rollElapsed < ROLL_DURATION;

            // The group clips drawing to the strip and makes coordinates inside it relative to its
            // top-left corner.
            GUI.BeginGroup(new Rect(rouletteX, rouletteY, rouletteWidth, ITEM_HEIGHT));

            // Draw items
            float startX = -(_scrollOffset % ITEM_WIDTH);
            // For example, an offset of 300 gives firstIndex 2 and startX −20, so the strip shows
            // item 2 shifted 20 px left.
            int firstIndex = Mathf.FloorToInt(_scrollOffset / ITEM_WIDTH);

            // Seven slots, from −1 to 5, are drawn so that partly visible items at both edges are
            // covered; the group clips whatever overflows.
            for (int i = -1; i < VISIBLE_ITEMS + 1; i++)
            {
                int itemIndex = firstIndex + i;
                // Indices outside 0–30 are skipped, which leaves empty space instead of throwing
                // at either end of the list.
                if (itemIndex < 0 || itemIndex >= _rouletteItems.Count) continue;

                var item = _rouletteItems[itemIndex];
                float itemX = startX + (i * ITEM_WIDTH);

                // Draw item background
                Color itemBg = new Color(0.15f, 0.2f, 0.25f, 0.9f);
                Color borderColor = new Color(0.5f, 0.5f, 0.5f, 0.8f);

                DrawStyledBox(new Rect(itemX + 5, 5, ITEM_WIDTH - 10, ITEM_HEIGHT - 10),
                    itemBg, borderColor, 2f);

                // Draw item icon
                Texture2D icon = GetItemIcon(item);
                if (icon != null)
                {
                    float iconSize = 80f;
                    float iconX = itemX + (ITEM_WIDTH - iconSize) / 2f;
                    GUI.DrawTexture(new Rect(iconX, 30, iconSize, iconSize), icon);
                }

                // Draw item name
                GUIStyle itemStyle = new GUIStyle(GUI.skin.label)
                {
                    font = _peakFont,
                    fontSize = 11,
                    alignment = TextAnchor.MiddleCenter,
                    wordWrap = true,
                    fontStyle = FontStyle.Bold,
                    normal = { textColor = Color.white }
                };

                GUI.Label(new Rect(itemX + 5, 130, ITEM_WIDTH - 10, 60), item.ItemName, itemStyle);
            }

            // Update scroll position
            if (isRolling)
            {
                // Smooth ease-in-out animation
                float t = rollElapsed / ROLL_DURATION;
                float easedT = (1f - Mathf.Cos(t * Mathf.PI)) / 2f; // Ease in-out cosine
                // The offset chases an eased target of 2520 × easedT. Each call moves it a
                // deltaTime × 8 share of the remaining gap, which smooths out any jump between
                // frames.
                _scrollOffset = Mathf.Lerp(_scrollOffset, _targetScrollOffset * easedT, Time.deltaTime * 8f);
            }

            // This closes the clipping group; the marker drawn below is outside it, so it is not
            // clipped to the strip.
            GUI.EndGroup();

            // Draw roulette arrow/marker in center
            float markerX = rouletteX + rouletteWidth / 2f;
            float markerWidth = 4f;
            float markerHeight = 20f;

            // The marker takes its RGB from LootTable.ArrowColor, with alpha taken from the fade.
            GUI.color = new Color(LootTable.ArrowColor.r, LootTable.ArrowColor.g, LootTable.ArrowColor.b, _uiAlpha);

            // The two triangles sit 5 px above and below the strip, with a 4-pixel vertical line
            // between them through the strip's centre.
            DrawTriangle(new Rect(markerX - 10, rouletteY - markerHeight - 5, 20, markerHeight), true);
            DrawTriangle(new Rect(markerX - 10, rouletteY + ITEM_HEIGHT + 5, 20, markerHeight), false);
            GUI.DrawTexture(new Rect(markerX - markerWidth / 2, rouletteY - 5, markerWidth, ITEM_HEIGHT + 10), Texture2D.whiteTexture);

            GUI.color = new Color(1f, 1f, 1f, _uiAlpha);

            // Draw result section
            if (_wonItem != null && _showResultTime >= 0)
            {
                // This section appears only once _showResultTime is stamped, so it stays hidden
                // during the scroll.
                float resultElapsed = Time.time - _showResultTime;

                // Draw winner item with larger icon
                Texture2D winnerIcon = GetItemIcon(_wonItem);
                if (winnerIcon != null)
                {
                    float winnerIconSize = 100f;
                    float winnerIconX = containerX + (containerWidth - winnerIconSize) / 2f;
                    float winnerIconY = rouletteY + ITEM_HEIGHT + 40;
                    GUI.DrawTexture(new Rect(winnerIconX, winnerIconY, winnerIconSize, winnerIconSize), winnerIcon);
                }

                // Winner text
                GUIStyle resultStyle = new GUIStyle(GUI.skin.label)
                {
                    font = _peakFont,
                    fontSize = 28,
                    alignment = TextAnchor.MiddleCenter,
                    fontStyle = FontStyle.Bold,
                    wordWrap = true,
                    normal = { textColor = PEAK_ACCENT_COLOR }
                };

                float nameY = rouletteY + ITEM_HEIGHT + 150;
                GUI.Label(new Rect(containerX, nameY, containerWidth, 40), _wonItem.ItemName, resultStyle);
                
                // The countdown is rounded up, so 0.3 s into the result it reads "Closes in 3
                // sec".
                float remaining = RESULT_DURATION - resultElapsed;
                if (remaining > 0 && _closeStartTime < 0)
                {
                    GUIStyle hintStyle = new GUIStyle(GUI.skin.label)
                    {
                        font = _peakFont,
                        fontSize = 14,
                        alignment = TextAnchor.MiddleCenter,
                        normal = { textColor = Color.white }
                    };
                    GUI.Label(new Rect(containerX, nameY + 60, containerWidth, 25),
                             $"Closes in {Mathf.CeilToInt(remaining)} sec...", hintStyle);
                }
            }
        }

        private void DrawTriangle(Rect rect, bool pointingDown)
        {
            // Simple triangle drawing using GUI
            int size = (int)rect.width;
            // A new texture is built each time this is called and destroyed right after drawing,
            // so none is kept between calls.
            Texture2D triangleTex = new Texture2D(size, size);

            for (int x = 0; x < size; x++)
            {
                for (int y = 0; y < size; y++)
                {
                    float xNorm = x / (float)size;
                    float yNorm = y / (float)size;

                    bool inTriangle = false;
                    if (pointingDown)
                    {
                        inTriangle = xNorm >= (1f - yNorm) && xNorm >= yNorm;
                    }
                    else
                    {
                        inTriangle = xNorm <= yNorm && xNorm <= (1f - yNorm);
                    }

                    // The loop variables go in swapped order: the pixel at column y and row x is
                    // opaque when the inequalities hold, and every other pixel is transparent.
                    triangleTex.SetPixel(y, x, inTriangle ? Color.white : new Color(0, 0, 0, 0));
                }
            }

            triangleTex.Apply();
            GUI.DrawTexture(rect, triangleTex);
            // The texture can be destroyed at once because it has already been drawn in this call.
            Destroy(triangleTex);
        }

        /// <summary>
        /// Static cache keyed by item name, so items that share a name share one generated icon;
        /// CloseRoulette destroys and clears it after each run.
        /// </summary>
        private static readonly Dictionary<string, Texture2D> _fallbackIcons = new Dictionary<string, Texture2D>();
        private Texture2D GetItemIcon(LootItem item)
        {
            // An item's own icon is preferred and is never cached or destroyed here.
            if (item.Icon != null) return item.Icon;

            if (!_fallbackIcons.ContainsKey(item.ItemName))
                _fallbackIcons[item.ItemName] = CreateFallbackIcon(item.ItemName);

            return _fallbackIcons[item.ItemName];
        }

        private Texture2D CreateFallbackIcon(string itemName)
        {
            // A 128×128 radial gradient of 0.4 grey fading toward black.
            int size = 128;
            Texture2D tex = new Texture2D(size, size);
            Color bgColor = new Color(0.4f, 0.4f, 0.4f);

            for (int x = 0; x < size; x++)
            {
                for (int y = 0; y < size; y++)
                {
                    // The distance is normalised to the 64-pixel radius: the centre gives t = 0
                    // (grey), the edge midpoints give 0.5, and the corners give about 0.71.
                    float dist = Vector2.Distance(new Vector2(x, y), new Vector2(size / 2f, size / 2f)) / (size / 2f);
                    tex.SetPixel(x, y, Color.Lerp(bgColor, Color.black, dist * 0.5f));
                }
            }

            tex.Apply();
            return tex;
        }

        private void CloseRoulette()
        {
            // Resetting the timestamps to -1 and clearing _isActive stops OnGUI from drawing until
            // ShowRoulette runs again.
            _isActive = false;
            _wonItem = null;
            _phaseStartTime = -1f;
            _showResultTime = -1f;
            _closeStartTime = -1f;
            // Only the generated fallback textures are destroyed; icons that belong to items are
            // left alone.
            foreach (Texture2D icon in _fallbackIcons.Values) Destroy(icon);
            _fallbackIcons.Clear();
        }

        /// <summary>
        /// Fill, border and accent colours; their alpha is multiplied by _uiAlpha whenever they are
        /// used.
        /// </summary>
        private static readonly Color PEAK_BG_COLOR = new Color(0.05f, 0.08f, 0.12f, 0.95f);
        private static readonly Color PEAK_BORDER_COLOR = new Color(0.3f, 0.5f, 0.7f, 1f);
        private static readonly Color PEAK_ACCENT_COLOR = new Color(1f, 0.8f, 0.3f, 1f);

        private void DrawStyledBox(Rect rect, Color bgColor, Color borderColor, float borderWidth)
        {
            // Apply alpha to colors
            GUI.color = new Color(bgColor.r, bgColor.g, bgColor.b, bgColor.a * _uiAlpha);
            // The fill covers the whole rect, and the four borders are then drawn over its inner
            // edges, so the outer size matches rect.
            GUI.DrawTexture(rect, Texture2D.whiteTexture);
            GUI.color = new Color(1f, 1f, 1f, _uiAlpha);

            // Draw border
            GUI.color = new Color(borderColor.r, borderColor.g, borderColor.b, borderColor.a * _uiAlpha);
            
            // Top border
            GUI.DrawTexture(new Rect(rect.x, rect.y, rect.width, borderWidth), Texture2D.whiteTexture);
            // Bottom border  
            GUI.DrawTexture(new Rect(rect.x, rect.y + rect.height - borderWidth, rect.width, borderWidth), Texture2D.whiteTexture);
            // Left border
            GUI.DrawTexture(new Rect(rect.x, rect.y, borderWidth, rect.height), Texture2D.whiteTexture);
            // Right border
            GUI.DrawTexture(new Rect(rect.x + rect.width - borderWidth, rect.y, borderWidth, rect.height), Texture2D.whiteTexture);

            // GUI.color is left as white at the current fade alpha, so the next drawing call
            // starts from a neutral tint.
            GUI.color = new Color(1f, 1f, 1f, _uiAlpha);
        }
    }
}
