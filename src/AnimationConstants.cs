namespace Escape
{
    /// <summary>
    /// Animation ids are set &lt;&lt; 8 | index; ANI_ANIMID keeps the index.
    /// </summary>
    public class AnimationConstants
    {
        public static int ANI_ANIMID(int id)
        {
            return id & 0xFF;
        }
    }
}
