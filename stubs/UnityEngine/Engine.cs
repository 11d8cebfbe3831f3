// Stand-in for Unity's camera, input, time, GUI, GL drawing and networking, for a host that plays Unity's part.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Camera : Component
    {
        public const int ScreenWidth = 640, ScreenHeight = 480;
        public float orthographicSize = 12;
        /// <summary>
        /// Any live Camera counts here, whatever its tag, unlike Unity, which needs the MainCamera
        /// tag.
        /// </summary>
        public static Camera main => PlayerLoop.Live().OfType<Camera>().FirstOrDefault();
        public static Camera current { get; internal set; }
        public Matrix4x4 projectionMatrix => new Matrix4x4();
        public Matrix4x4 worldToCameraMatrix => new Matrix4x4();

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = 2 * orthographicSize / ScreenHeight;
            Vector3 p = transform.position;
            return new Vector3(p.x + (position.x - ScreenWidth / 2) * unitsPerPixel, p.y + (position.y - ScreenHeight / 2) * unitsPerPixel, p.z + position.z);
        }
    }

    public enum KeyCode
    {
        R,
        Delete
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
        private static readonly bool[] _buttons = new bool[3], _buttonsDown = new bool[3];
        public static Vector3 mousePosition;
        public static bool GetKeyDown(KeyCode key) => _keysDown.Contains(key);
        public static bool GetMouseButton(int button) => _buttons[button];
        public static bool GetMouseButtonDown(int button) => _buttonsDown[button];
        public static void PressKey(KeyCode key) => _keysDown.Add(key);

        public static void HoldMouseButton(int button, bool held)
        {
            _buttonsDown[button] = held && !_buttons[button];
            _buttons[button] = held;
        }

        internal static void EndFrame()
        {
            _keysDown.Clear();
            Array.Clear(_buttonsDown);
        }
    }

    public static class Time
    {
        public static int frameCount { get; internal set; }
        public static float time { get; internal set; }
        /// <summary>
        /// Also fixed in Update in this stub, where Unity's value follows each frame's real
        /// duration.
        /// </summary>
        public static float deltaTime => 0.02f;
    }

    public static class Random
    {
        private static readonly System.Random _random = new System.Random(1);
        public static float Range(float min, float max) => min + (float)_random.NextDouble() * (max - min);
        public static int Range(int min, int max) => _random.Next(min, max);
    }

    public static class Application
    {
        internal static string levelToLoad;
        public static string loadedLevelName { get; internal set; }
        public static void LoadLevel(string name) => levelToLoad = name;
    }

    public static class GUILayout
    {
        private static readonly HashSet<string> _clicks = new HashSet<string>();
        public static readonly List<string> Shown = new List<string>();
        public static void Click(string text) => _clicks.Add(text);
        public static void Label(string text) => Shown.Add(text);

        public static bool Button(string text)
        {
            Shown.Add("[" + text + "]");
            return _clicks.Contains(text);
        }

        public static bool Toggle(bool value, string text)
        {
            Shown.Add((value ? "[x] " : "[ ] ") + text);
            return value != _clicks.Contains(text);
        }

        internal static void EndFrame() => _clicks.Clear();
    }

    /// <summary>
    /// Only Vertex acts, recording points; Unity's matrix, Begin and End calls actually draw.
    /// </summary>
    public static class GL
    {
        public const int LINES = 1;
        public static readonly List<Vector3> Vertices = new List<Vector3>();
        public static Matrix4x4 modelview { get; set; }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadProjectionMatrix(Matrix4x4 matrix) { }
        public static void Begin(int mode) { }
        public static void Vertex(Vector3 v) => Vertices.Add(v);
        public static void End() { }
    }

    public class Material : Object
    {
        public bool SetPass(int pass) => true;
    }

    public enum RPCMode
    {
        All
    }

    public class NetworkView : Component
    {
        /// <summary>
        /// Always true in this stub; in Unity only the owner gets true.
        /// </summary>
        public bool isMine => true;

        /// <summary>
        /// Calls matching [RPC] methods locally at once; Unity also sends them to other peers.
        /// </summary>
        public void RPC(string name, RPCMode mode, params object[] args)
        {
            foreach (Component component in gameObject.components.ToList())
            {
                MethodInfo method = PlayerLoop.Message(component.GetType(), name);
                if (method != null && method.IsDefined(typeof(RPC)))
                    method.Invoke(component, args);
            }
        }
    }

    public class BitStream
    {
        private readonly List<object> _values;
        private int _read;
        public bool isWriting { get; }
        public bool isReading => !isWriting;

        public BitStream(List<object> values, bool isWriting)
        {
            _values = values;
            this.isWriting = isWriting;
        }

        public void Serialize(ref Quaternion value) => Serialize<Quaternion>(ref value);
        public void Serialize(ref int value) => Serialize<int>(ref value);

        private void Serialize<T>(ref T value)
        {
            if (isWriting)
                _values.Add(value);
            else
                value = (T)_values[_read++];
        }
    }
}
