// Stand-in for UnityEngine.Input: the host presses keys and moves the pointer for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Menu = 319, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, JoystickButton0 = 330
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        private static Vector2 mouseDelta;
        private static float wheel;

        public static Vector3 mousePosition { get; private set; } = new Vector3(960, 540, 0);
        public static Vector2 mouseScrollDelta { get { return new Vector2(0, wheel); } }
        public static bool anyKeyDown { get { return down.Count > 0; } }
        public static bool anyKey { get { return pressed.Count > 0; } }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKey(KeyCode key) { return pressed.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButton(int button) { return pressed.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return up.Contains(KeyCode.Mouse0 + button); }

        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Mouse X": return mouseDelta.x;
                case "Mouse Y": return mouseDelta.y;
                case "Mouse ScrollWheel": return wheel;
                case "Horizontal": return (pressed.Contains(KeyCode.RightArrow) ? 1 : 0) - (pressed.Contains(KeyCode.LeftArrow) ? 1 : 0);
                case "Vertical": return (pressed.Contains(KeyCode.UpArrow) ? 1 : 0) - (pressed.Contains(KeyCode.DownArrow) ? 1 : 0);
                default: return 0;
            }
        }

        /// <summary>Host: presses a key (or mouse button) during the next frame.</summary>
        public static void Press(KeyCode key)
        {
            down.Add(key);
            pressed.Add(key);
        }

        /// <summary>Host: moves the pointer (and turns the wheel) during the next frame.</summary>
        public static void Move(float dx, float dy, float scroll)
        {
            mouseDelta = new Vector2(dx, dy);
            mousePosition += new Vector3(dx, dy, 0);
            wheel = scroll;
        }

        internal static void EndFrame()
        {
            up.Clear();
            up.UnionWith(pressed);
            pressed.Clear();
            down.Clear();
            mouseDelta = Vector2.zero;
            wheel = 0;
        }
    }
}
