namespace Escape
{
    public class UnknownExceptionType
    {
        /// <summary>
        /// Values begin at 20 so these codes do not clash with other known error codes.
        /// </summary>
        public enum eUnknownError
        {
            // an arbitrary offset to throw off any unintended matches with other known error codes
            ERROR_SHOWING_MARKETPLACE = 20,
            ERROR_GETTING_LEADERBOARDS = 21,
            ERROR_GETTING_ACHIEVEMENTS = 22,
            ERROR_SUBMITTING_SCORE = 23,
        };
    }
}
