namespace Escape
{
    /// <summary>
    /// Sprite ids are set &lt;&lt; 8 | index; SP_SETID keeps the set.
    /// </summary>
    public class SpriteConstants
    {
        public enum eSPRITE
        {
            // The loading image (sprite 0), loaded at start
            SPRITESET_TITLESCREEN_PHONE = 6,
        }

        public static byte SP_SETID(int id)
        {
            return (byte)(id >> 8);
        }
    }
}
