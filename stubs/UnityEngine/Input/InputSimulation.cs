// The stand-in's own host/test API (not Unity's): injects pointer, touch and key input that Input reports from the next frame on.
namespace UnityEngine
{
    public static class InputSimulation
    {
        private static void Press(Input.Press p, bool down)
        {
            if (p.held == down) return;
            p.held = down;
            if (down) p.downFrame = Input.NextFrame; else p.upFrame = Input.NextFrame;
        }

        /// <summary>Moves the mouse to a screen point (pixels, origin bottom left) and presses a button there.</summary>
        public static void PointerDown(Vector2 screenPos, int button = 0)
        {
            PointerMove(screenPos);
            Press(Input.buttons[button], true);
        }

        public static void PointerMove(Vector2 screenPos) { Input.pointer = screenPos; }

        public static void PointerUp(Vector2 screenPos, int button = 0)
        {
            PointerMove(screenPos);
            Press(Input.buttons[button], false);
        }

        public static void TouchDown(int fingerId, Vector2 screenPos)
        {
            var p = new Input.Press { position = screenPos };
            Input.fingers[fingerId] = p;
            Press(p, true);
        }

        public static void TouchMove(int fingerId, Vector2 screenPos) { Input.fingers[fingerId].position = screenPos; }

        public static void TouchUp(int fingerId) { Press(Input.fingers[fingerId], false); }

        public static void KeyDown(KeyCode key)
        {
            if (!Input.keys.ContainsKey(key)) Input.keys[key] = new Input.Press();
            Press(Input.keys[key], true);
        }

        public static void KeyUp(KeyCode key)
        {
            if (Input.keys.ContainsKey(key)) Press(Input.keys[key], false);
        }
    }
}
