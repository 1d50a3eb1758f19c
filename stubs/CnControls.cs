// Replacement for CnControls (the on-screen buttons library): which on-screen button went down or up this frame.
// The host presses and releases the buttons; the engine ends the frame.
using System.Collections.Generic;

namespace CnControls
{
    public static class CnInputManager
    {
        static HashSet<string> pressed = new HashSet<string>();
        static HashSet<string> wentDown = new HashSet<string>();
        static HashSet<string> wentUp = new HashSet<string>();

        public static void Press(string buttonName) { if (pressed.Add(buttonName)) wentDown.Add(buttonName); }
        public static void Release(string buttonName) { if (pressed.Remove(buttonName)) wentUp.Add(buttonName); }
        public static void EndFrame() { wentDown.Clear(); wentUp.Clear(); }
        public static bool GetButtonDown(string buttonName) { return wentDown.Contains(buttonName); }
        public static bool GetButtonUp(string buttonName) { return wentUp.Contains(buttonName); }
    }
}
