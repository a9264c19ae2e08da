/*
 * Fixed English text for a yes/no prompt that offers an update; each field is a readonly static,
 * set once when the class is first used.
 */
namespace Escape.Utility
{
    /// <summary>
    /// Strings of the title-update prompt (MainApp.Draw).
    /// </summary>
    public static class AppResources
    {
        public static readonly string NO = "No";
        public static readonly string YES = "Yes";
        public static readonly string UPDATE_TITLE = "Update available";
        public static readonly string UPDATE_AVAILABLE = "A new version of this game is available. Would you like to get it now?";
    }
}
