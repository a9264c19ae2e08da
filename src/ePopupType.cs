/*
 * Kinds of generic popup the game can show, with POPUP_NONE set to -1, below every real kind.
 */
namespace Escape
{
    //=======================================================================================================
    //ePopupType
    //Possible types of generic popups
    //=======================================================================================================
    public enum ePopupType
    {
        POPUP_NONE = -1,
        /// <summary>
        /// Counting on from -1 makes INTRO_ENDED 0 and UNKNOWN_ERROR 5.
        /// </summary>
        POPUP_INTRO_ENDED,
        POPUP_TRIAL_FEATURE_NOT_AVAILABLE,
        POPUP_TRIAL_UPSELL,
        POPUP_PURCHASES_DISABLED,
        POPUP_NETWORKING_DISABLED,
        POPUP_UNKNOWN_ERROR,
    };
}
