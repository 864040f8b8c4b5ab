// Stand-in for the legacy UnityEngine.Input (Active Input Handling "Both"): keys and the
// Horizontal / Vertical axes read the Input System's keyboard (raw, no smoothing).
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public static class Input
    {
        static ButtonControl Key(string name) => Keyboard.current?.Find(name) as ButtonControl;
        static float Pressed(params string[] keys) { foreach (var k in keys) if (Key(k)?.isPressed == true) return 1f; return 0f; }
        public static bool GetKeyDown(string name) => Key(name)?.wasPressedThisFrame ?? false;
        public static float GetAxis(string axisName) =>
            axisName == "Horizontal" ? Pressed("d", "rightArrow") - Pressed("a", "leftArrow") :
            axisName == "Vertical" ? Pressed("w", "upArrow") - Pressed("s", "downArrow") : 0f;
    }
}
