// Stand-in for the phone's hardware Back key (XNA's Microsoft.Xna.Framework.Input.GamePad). This
// class takes MonoGame's full name in the game's own compilation, where the compiler prefers it
// (warning CS0436): Buttons.Back is pressed while the Escape key is down (or a test holds it).
using Microsoft.Xna.Framework.Input.Touch;

namespace Microsoft.Xna.Framework.Input
{
    internal static class GamePad
    {
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            bool bBack = TouchInjection.BackPressed || Keyboard.GetState().IsKeyDown(Keys.Escape);
            return new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(),
                new GamePadButtons(bBack ? Buttons.Back : 0), new GamePadDPad());
        }
    }
}
