// Stand-in for the Unity engine: Input, the pointer (mouse or one touch) and the keys that the host part feeds.
// The host calls Input.SetPointer(position, pressed) before a frame; the button's down and up
// states hold for the next frame only, as Unity's do.
namespace UnityEngine
{
    public static class Input
    {
        public static Vector3 mousePosition;
        private static bool held;
        private static bool changed;
        private static int changeFrame = -1;

        public static void SetPointer(Vector3 position, bool pressed)
        {
            mousePosition = position;
            changed = pressed != held;
            held = pressed;
            changeFrame = Engine.FrameCount;
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && held;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && held && changed && changeFrame == Engine.FrameCount;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && !held && changed && changeFrame == Engine.FrameCount;
        }

        private static KeyCode keyDown;
        private static int keyFrame = -1;

        /// <summary>The host presses a key (the device's back key is Escape): down for the next frame only.</summary>
        public static void PressKey(KeyCode key)
        {
            keyDown = key;
            keyFrame = Engine.FrameCount;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return key == keyDown && keyFrame == Engine.FrameCount;
        }
    }

    public enum KeyCode
    {
        None,
        Escape
    }
}
