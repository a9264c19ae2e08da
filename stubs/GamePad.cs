// Stand-in for the phone's hardware Back key (XNA's Microsoft.Xna.Framework.Input.GamePad). This
// class takes MonoGame's full name in the game's own compilation, where the compiler prefers it
// (warning CS0436). As on the phone, one press of the key (Escape, or a test's BackPressed) shows
// Buttons.Back pressed in one state only.
using Microsoft.Xna.Framework.Input.Touch;

namespace Microsoft.Xna.Framework.Input
{
    internal static class GamePad
    {
        static bool s_bKeyDown = false;

        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            bool bDown = TouchInjection.BackPressed || Keyboard.GetState().IsKeyDown(Keys.Escape);
            bool bBack = bDown && !s_bKeyDown;
            s_bKeyDown = bDown;
            return new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(),
                new GamePadButtons(bBack ? Buttons.Back : 0), new GamePadDPad());
        }
    }
}
