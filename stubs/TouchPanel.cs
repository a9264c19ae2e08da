// Stand-in for the phone's touch screen (XNA's Microsoft.Xna.Framework.Input.Touch.TouchPanel).
// MonoGame DesktopGL makes no touches from the mouse, so this class takes MonoGame's full name in
// the game's own compilation, where the compiler prefers it (warning CS0436). The left mouse button
// is one finger. The window is the phone's 480x800 portrait screen showing the landscape game turned
// (Program.PhoneScreen), so a window pixel is turned back into the game's 800x480 landscape pixels.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Input.Touch
{
    internal static class TouchPanel
    {
        const int MOUSE_TOUCH_ID = 1;
        static bool s_bMouseDown = false;

        public static TouchCollection GetState()
        {
            if (TouchInjection.Pending.Count > 0)
                return new TouchCollection(TouchInjection.Pending.Dequeue());

            MouseState oMouse = Mouse.GetState();
            bool bDown = oMouse.LeftButton == ButtonState.Pressed;
            bool bWasDown = s_bMouseDown;
            s_bMouseDown = bDown;

            if (!bDown && !bWasDown)
                return new TouchCollection(Array.Empty<TouchLocation>());

            TouchLocationState eState = !bWasDown ? TouchLocationState.Pressed
                : (bDown ? TouchLocationState.Moved : TouchLocationState.Released);
            return new TouchCollection(new TouchLocation[] {
                new TouchLocation(MOUSE_TOUCH_ID, eState, new Vector2(Escape.Program.SCREEN_HEIGHT - oMouse.Y, oMouse.X)) });
        }
    }

    /// <summary>
    /// Test hook: each array pushed here is what one TouchPanel.GetState() call returns, ahead of the
    /// mouse; BackPressed holds the Back key down.
    /// </summary>
    public static class TouchInjection
    {
        public static readonly Queue<TouchLocation[]> Pending = new Queue<TouchLocation[]>();
        public static bool BackPressed = false;
    }
}
