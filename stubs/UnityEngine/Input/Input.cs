// Stand-in for Unity's UnityEngine.Input, Touch and KeyCode: mouse, touches and keys as injected through InputSimulation; Down/Up hold for exactly one frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Touch
    {
        public Vector2 position { get; internal set; }
    }

    public enum KeyCode
    {
        None = 0,
        T = 116,
        RightControl = 305,
        LeftControl = 306,
    }

    public static class Input
    {
        /// <summary>A button, key or finger: what is held now, and the frames in which it went down and up.</summary>
        internal class Press
        {
            public bool held;
            public int downFrame = -1, upFrame = -1;
            public Vector2 position;
        }

        internal static Vector3 pointer;
        internal static readonly Press[] buttons = { new Press(), new Press(), new Press() };
        internal static readonly Dictionary<KeyCode, Press> keys = new Dictionary<KeyCode, Press>();
        internal static readonly SortedDictionary<int, Press> fingers = new SortedDictionary<int, Press>();

        static Input()
        {
            EngineLoop.OnReset += () =>
            {
                pointer = Vector3.zero;
                for (int i = 0; i < buttons.Length; i++) buttons[i] = new Press();
                keys.Clear();
                fingers.Clear();
            };
        }

        /// <summary>Input given now is seen from the next frame on.</summary>
        internal static int NextFrame { get { return Time.frameCount + 1; } }

        private static bool Down(Press p) { return p != null && p.downFrame == Time.frameCount; }
        private static bool Up(Press p) { return p != null && p.upFrame == Time.frameCount; }

        private static Press Key(KeyCode key)
        {
            Press p;
            keys.TryGetValue(key, out p);
            return p;
        }

        public static Vector3 mousePosition { get { return pointer; } }

        public static bool GetMouseButton(int button) { return buttons[button].held; }
        public static bool GetMouseButtonDown(int button) { return Down(buttons[button]); }
        public static bool GetMouseButtonUp(int button) { return Up(buttons[button]); }

        public static bool GetKey(KeyCode key) { var p = Key(key); return p != null && p.held; }
        public static bool GetKeyDown(KeyCode key) { return Down(Key(key)); }

        /// <summary>Fingers down now, and those lifted in this frame (their last, Ended frame).</summary>
        public static Touch[] touches
        {
            get
            {
                foreach (var id in fingers.Where(f => !f.Value.held && f.Value.upFrame < Time.frameCount).Select(f => f.Key).ToList()) fingers.Remove(id);
                return fingers.Values.Where(f => f.downFrame <= Time.frameCount).Select(f => new Touch { position = f.position }).ToArray();
            }
        }

        public static int touchCount { get { return touches.Length; } }

        public static Touch GetTouch(int index) { return touches[index]; }
    }
}
