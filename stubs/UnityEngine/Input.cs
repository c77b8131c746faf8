// Stand-in for Unity's engine part UnityEngine.Input and Touch (engine not available here), written for this project.
// The host feeds keys, buttons, axes and touches; Down/Up are true only in the first frame after a change.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
    }

    public static class Input
    {
        struct State { public bool down; public int changeFrame; }

        static readonly Dictionary<KeyCode, State> keys = new Dictionary<KeyCode, State>();
        static readonly Dictionary<string, State> buttons = new Dictionary<string, State>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Touch[] _touches = new Touch[0];
        static Vector3 _mousePosition;

        // Unity's default input manager: buttons that keys also drive.
        static readonly Dictionary<string, KeyCode[]> buttonKeys = new Dictionary<string, KeyCode[]>
        {
            ["Jump"] = new[] { KeyCode.Space }, ["Cancel"] = new[] { KeyCode.Escape }, ["Submit"] = new[] { KeyCode.Return },
            ["Fire1"] = new[] { KeyCode.LeftControl, KeyCode.Mouse0 }, ["Fire2"] = new[] { KeyCode.LeftAlt, KeyCode.Mouse1 },
            ["Fire3"] = new[] { KeyCode.LeftShift, KeyCode.Mouse2 },
        };

        // ---- host side ----
        public static void SetKey(KeyCode key, bool down) => Set(keys, key, down);
        public static void SetButton(string name, bool down) => Set(buttons, name, down);
        public static void SetAxis(string name, float value) => axes[name] = value;
        public static void SetTouches(Touch[] touches)
        {
            _touches = touches ?? new Touch[0];
            if (_touches.Length > 0) _mousePosition = _touches[0].position;
        }
        public static void SetMousePosition(Vector3 position) => _mousePosition = position;

        static void Set<TKey>(Dictionary<TKey, State> d, TKey k, bool down)
        {
            d.TryGetValue(k, out var s);
            if (s.down == down) return;
            d[k] = new State { down = down, changeFrame = Engine.FrameCount + 1 };
        }

        internal static void Reset()
        {
            keys.Clear(); buttons.Clear(); axes.Clear(); _touches = new Touch[0]; _mousePosition = default;
            simulateMouseWithTouches = true; multiTouchEnabled = true;
        }

        // ---- game side ----
        public static bool GetKey(KeyCode key) => keys.TryGetValue(key, out var s) && s.down;
        public static bool GetKeyDown(KeyCode key) => keys.TryGetValue(key, out var s) && s.down && s.changeFrame == Engine.FrameCount;
        public static bool GetKeyUp(KeyCode key) => keys.TryGetValue(key, out var s) && !s.down && s.changeFrame == Engine.FrameCount;
        /// <summary>
        /// Key names are matched to KeyCode enum names ignoring case, so "space" or "a" work.
        /// Unity's spaced names such as "left shift" give false here, and so does an unknown name,
        /// where Unity throws ArgumentException. The Down and Up overloads below parse the same
        /// way.
        /// </summary>
        public static bool GetKey(string name) => Enum.TryParse(name, true, out KeyCode k) && GetKey(k);
        public static bool GetKeyDown(string name) => Enum.TryParse(name, true, out KeyCode k) && GetKeyDown(k);
        public static bool GetKeyUp(string name) => Enum.TryParse(name, true, out KeyCode k) && GetKeyUp(k);

        public static bool GetButton(string name)
        {
            // A button name that the host never set and that is not in the default table gives
            // false in this stub, unlike Unity, which throws ArgumentException for a button not
            // set up in the input manager.
            if (buttons.TryGetValue(name, out var s) && s.down) return true;
            if (buttonKeys.TryGetValue(name, out var ks)) foreach (var k in ks) if (GetKey(k)) return true;
            return false;
        }
        public static bool GetButtonDown(string name)
        {
            if (buttons.TryGetValue(name, out var s) && s.down && s.changeFrame == Engine.FrameCount) return true;
            if (buttonKeys.TryGetValue(name, out var ks)) foreach (var k in ks) if (GetKeyDown(k)) return true;
            return false;
        }
        public static bool GetButtonUp(string name)
        {
            if (buttons.TryGetValue(name, out var s) && !s.down && s.changeFrame == Engine.FrameCount) return true;
            if (buttonKeys.TryGetValue(name, out var ks)) foreach (var k in ks) if (GetKeyUp(k)) return true;
            return false;
        }

        // A host-set axis wins; otherwise Horizontal/Vertical follow WASD and the arrow keys.
        public static float GetAxis(string name)
        {
            if (axes.TryGetValue(name, out var v) && v != 0f) return v;
            // Key-driven axes jump straight to -1, 0 or 1 here, without Unity's sensitivity and
            // gravity smoothing. An axis that is neither host-set nor Horizontal or Vertical gives
            // 0, where Unity throws ArgumentException.
            switch (name)
            {
                case "Horizontal": return KeyAxis(KeyCode.D, KeyCode.RightArrow) - KeyAxis(KeyCode.A, KeyCode.LeftArrow);
                case "Vertical": return KeyAxis(KeyCode.W, KeyCode.UpArrow) - KeyAxis(KeyCode.S, KeyCode.DownArrow);
                default: return v;
            }
        }
        /// <summary>
        /// Any nonzero value, analog ones included, is snapped to -1 or 1 here, whereas Unity's
        /// GetAxisRaw passes analog input through unchanged.
        /// </summary>
        public static float GetAxisRaw(string name) { float v = GetAxis(name); return v > 0f ? 1f : v < 0f ? -1f : 0f; }
        static float KeyAxis(KeyCode a, KeyCode b) => GetKey(a) || GetKey(b) ? 1f : 0f;

        public static Touch[] touches => (Touch[])_touches.Clone();
        public static int touchCount => _touches.Length;
        public static Touch GetTouch(int index) => _touches[index];
        public static bool touchSupported => true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition => _mousePosition;
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button)
            || (button == 0 && simulateMouseWithTouches && _touches.Length > 0 && _touches[0].phase != TouchPhase.Ended && _touches[0].phase != TouchPhase.Canceled);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button)
            || (button == 0 && simulateMouseWithTouches && _touches.Length > 0 && _touches[0].phase == TouchPhase.Began);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button)
            || (button == 0 && simulateMouseWithTouches && _touches.Length > 0 && _touches[0].phase == TouchPhase.Ended);
        public static bool anyKey
        {
            get { foreach (var s in keys.Values) if (s.down) return true; foreach (var s in buttons.Values) if (s.down) return true; return false; }
        }
        public static bool anyKeyDown
        {
            get
            {
                foreach (var s in keys.Values) if (s.down && s.changeFrame == Engine.FrameCount) return true;
                foreach (var s in buttons.Values) if (s.down && s.changeFrame == Engine.FrameCount) return true;
                return false;
            }
        }
    }
}
