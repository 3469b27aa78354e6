// Stand-in for the Unity engine, the plugin's host, which no registry serves. It holds only the
// members that the plugin calls. Maths, colours and texture pixels are computed for real. There is
// no renderer: GUI calls draw nothing, but what they would draw in the current frame is kept in
// GUI.ThisFrame, so that a host can read what is on screen. Engine is the stand-in's own frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        // The objects that FindObjectsOfTypeAll finds: game objects, fonts and textures, until destroyed.
        internal static readonly List<Object> Live = new List<Object>();
        internal bool KeptOnLoad;
        private bool _destroyed;

        public string name { get; set; }

        public static void DontDestroyOnLoad(Object target) => target.KeptOnLoad = true;

        /// <summary>
        /// Destruction happens at once in this stub, unlike Unity, which delays it until after the
        /// current Update loop. A destroyed component also stays in its game object's list, and
        /// SendToAll skips it.
        /// </summary>
        public static void Destroy(Object obj)
        {
            obj._destroyed = true;
            Live.Remove(obj);
            if (obj is GameObject go) go.Components.ForEach(c => c._destroyed = true);
        }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) =>
            ReferenceEquals(a, b) || (a is null ? b._destroyed : b is null && a._destroyed);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
    }

    public class MonoBehaviour : Object { }

    public class GameObject : Object
    {
        internal readonly List<MonoBehaviour> Components = new List<MonoBehaviour>();

        public GameObject(string name)
        {
            this.name = name;
            Live.Add(this);
        }

        /// <summary>Creates the component and runs its Awake, as Unity does.</summary>
        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            var component = new T();
            Components.Add(component);
            Engine.Send(component, "Awake");
            return component;
        }
    }

    public class Font : Object
    {
        public Font(string name)
        {
            this.name = name;
            Live.Add(this);
        }

        /// <summary>
        /// The size argument is ignored in this stub, while Unity uses it for the font's size.
        /// </summary>
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new Font(fontname);
    }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.Live.OfType<T>().ToArray();
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        private readonly Color[,] _pixels;

        public Texture2D(int width, int height)
        {
            _pixels = new Color[width, height];
            Live.Add(this);
        }

        public static Texture2D whiteTexture { get; } = White();

        /// <summary>
        /// An x or y outside the texture throws here, while Unity clamps or repeats it by the
        /// texture's wrap mode.
        /// </summary>
        public void SetPixel(int x, int y, Color color) => _pixels[x, y] = color;
        public Color GetPixel(int x, int y) => _pixels[x, y];
        /// <summary>
        /// Apply does nothing in this stub, while Unity uploads the pixels to the GPU.
        /// </summary>
        public void Apply() { }

        private static Texture2D White()
        {
            var texture = new Texture2D(1, 1);
            texture.SetPixel(0, 0, Color.white);
            return texture;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1f, 1f, 1f);
        public static Color black => new Color(0f, 0f, 0f);

        public static Color Lerp(Color a, Color b, float t) => new Color(Mathf.Lerp(a.r, b.r, t),
            Mathf.Lerp(a.g, b.g, t), Mathf.Lerp(a.b, b.b, t), Mathf.Lerp(a.a, b.a, t));
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static float Distance(Vector2 a, Vector2 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public static class Mathf
    {
        public const float PI = MathF.PI;
        public static float Clamp01(float value) => value < 0f ? 0f : value > 1f ? 1f : value;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float Cos(float f) => MathF.Cos(f);
        public static int FloorToInt(float f) => (int)MathF.Floor(f);
        public static int CeilToInt(float f) => (int)MathF.Ceiling(f);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed values in this stub, while Unity reports the current window's size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public enum KeyCode { F8 }

    public static class Input
    {
        internal static KeyCode[] KeysDown = new KeyCode[0];
        /// <summary>
        /// This gives true in every frame whose key list holds the key. Unity gives true only in
        /// the frame the key went down, not while it is held.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => Array.IndexOf(KeysDown, key) >= 0;
    }

    public enum TextAnchor { MiddleCenter }
    public enum FontStyle { Normal, Bold }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public Font font;
        public int fontSize;
        public TextAnchor alignment;
        public FontStyle fontStyle;
        public bool wordWrap;
        public GUIStyleState normal = new GUIStyleState();

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            font = other.font;
            fontSize = other.fontSize;
            alignment = other.alignment;
            fontStyle = other.fontStyle;
            wordWrap = other.wordWrap;
            normal.textColor = other.normal.textColor;
        }
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle();
    }

    /// <summary>One GUI call of the current frame, in screen coordinates.</summary>
    public class Drawn
    {
        public Rect rect;
        public Color color;
        public Texture texture;
        public string text;
        public GUIStyle style;
    }

    public static class GUI
    {
        public static readonly List<Drawn> ThisFrame = new List<Drawn>();
        private static readonly Stack<Rect> _groups = new Stack<Rect>();

        public static Color color { get; set; } = Color.white;
        public static GUISkin skin { get; } = new GUISkin();

        public static void DrawTexture(Rect position, Texture image) =>
            ThisFrame.Add(new Drawn { rect = ToScreen(position), color = color, texture = image });

        public static void Label(Rect position, string text, GUIStyle style) =>
            ThisFrame.Add(new Drawn { rect = ToScreen(position), color = color, text = text, style = style });

        public static void BeginGroup(Rect position) => _groups.Push(ToScreen(position));
        public static void EndGroup() => _groups.Pop();

        private static Rect ToScreen(Rect r) => _groups.Count == 0 ? r
            : new Rect(r.x + _groups.Peek().x, r.y + _groups.Peek().y, r.width, r.height);
    }

    /// <summary>
    /// The stand-in's own frame loop, the engine's part: the example and the tests drive the plugin
    /// through it.
    /// </summary>
    public static class Engine
    {
        /// <summary>
        /// OnGUI is sent once per frame here, while Unity sends it for several events each frame.
        /// Start and OnEnable are never sent.
        /// </summary>
        public static void Frame(float deltaTime, params KeyCode[] keysDown)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.KeysDown = keysDown;
            SendToAll("Update");
            GUI.ThisFrame.Clear();
            SendToAll("OnGUI");
        }

        /// <summary>Runs frames of deltaTime seconds until keepRunning, asked after each frame, says no.</summary>
        public static void Run(float deltaTime, Func<bool> keepRunning)
        {
            do Frame(deltaTime); while (keepRunning());
        }

        /// <summary>Loading a scene destroys every game object that DontDestroyOnLoad did not keep.</summary>
        public static void LoadScene()
        {
            foreach (var go in Object.Live.OfType<GameObject>().Where(go => !go.KeptOnLoad).ToList())
                Object.Destroy(go);
        }

        internal static void Send(MonoBehaviour component, string message) =>
            component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(component, null);

        private static void SendToAll(string message)
        {
            var components = Object.Live.OfType<GameObject>().SelectMany(go => go.Components).ToList();
            foreach (var component in components)
                if (component != null) Send(component, message);
        }
    }
}
