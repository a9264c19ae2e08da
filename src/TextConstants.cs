/*
 * Short integer ids for user-interface strings, numbered 0 to 41 with no gaps. They cover audio
 * options, menu buttons, the resume prompt for a previous save, difficulty buttons, upsell, trial
 * and network popups, and error headers.
 */
namespace Escape
{
    class TextConstants
    {
        /// <summary>
        /// The first three ids are alternative audio modes; ids 3 to 5 name the separate music,
        /// effects and background sound options.
        /// </summary>
        public const short TEXT_OPTION_AUDIO_OFF = 0;
        public const short TEXT_OPTION_AUDIO_GAME = 1;
        public const short TEXT_OPTION_AUDIO_IPOD = 2;
        public const short TEXT_OPTION_MUSIC = 3;
        public const short TEXT_OPTION_EFFECTS = 4;
        public const short TEXT_OPTION_BGSOUND = 5;
        public const short TEXT_BUTTON_BACK = 6;
        public const short TEXT_BUTTON_CREDITS = 7;
        public const short TEXT_BUTTON_HELP_OPTIONS = 8;
        public const short TEXT_BUTTON_ACHIEVEMENTS = 9;
        public const short TEXT_BUTTON_SOLUTION = 10;
        public const short TEXT_BUTTON_RESUME = 11;
        public const short TEXT_BUTTON_NEW_GAME = 12;
        /// <summary>
        /// These two ids make the pair of strings for the prompt shown when a previous save is
        /// found.
        /// </summary>
        public const short TEXT_PREV_SAVE_FOUND = 13;
        public const short TEXT_PREV_WANT_TO_RESUME = 14;
        public const short TEXT_BUTTON_NEXT = 15;
        public const short TEXT_BUTTON_RETRY = 16;
        public const short TEXT_BUTTON_QUIT = 17;
        public const short TEXT_TAP_TO_RESUME = 18;
        public const short TEXT_BUTTON_INTRO = 19;
        /// <summary>
        /// Each difficulty button id has a matching upsell popup id further down, at 37, 38 and 39.
        /// </summary>
        public const short TEXT_BUTTON_EASY = 20;
        public const short TEXT_BUTTON_MEDIUM = 21;
        public const short TEXT_BUTTON_HARD = 22;
        public const short TEXT_BUTTON_CONFIRM = 23;
        public const short TEXT_BUTTON_CANCEL = 24;
        /// <summary>
        /// Ids 25 to 39 are the purchase, trial, network and upsell headers, popups and buttons.
        /// </summary>
        public const short TEXT_BUTTON_UPGRADE = 25;
        public const short TEXT_HDR_UPSELL = 26;
        public const short TEXT_BUTTON_LATER = 27;
        public const short TEXT_HDR_ERROR = 28;
        public const short TEXT_POPUP_PURCHASES_DISABLED = 29;
        public const short TEXT_POPUP_FEATURE_NOT_AVAIL = 30;
        public const short TEXT_HDR_TRIAL_VERSION = 31;
        public const short TEXT_POPUP_NETWORK_DISABLED = 32;
        public const short TEXT_POPUP_UPSELL = 33;
        public const short TEXT_BUTTON_UNLOCK_FULL = 34;
        public const short TEXT_HDR_INTRO_LEVELS_COMPLETE = 35;
        public const short TEXT_POPUP_INTRO_COMPLETE = 36;
        public const short TEXT_POPUP_UPSELL_EASY = 37;
        public const short TEXT_POPUP_UPSELL_MEDIUM = 38;
        public const short TEXT_POPUP_UPSELL_HARD = 39;
        /// <summary>
        /// 41, just below, is the highest id in use.
        /// </summary>
        public const short TEXT_BUTTON_PLAY = 40;
        public const short TEXT_BUTTON_HOWTO_PLAY = 41;

    }
}
