/*
 * Defines tracker request kinds and game identifiers, plus a static install-tracking request that
 * callers reach through the class name.
 */
namespace ELVEVIO
{
    public class elvevioGameTracker // Horribly stubbed out
    {
        /// <summary>
        /// Being private, this constructor stops outside code from creating instances, so the
        /// public members are used statically.
        /// </summary>
        private elvevioGameTracker()
        {
        }

        public enum eGameTrackerReq
        {
            /// <summary>
            /// Setting this to -1 makes the unnumbered members that follow take 0, 1 and 2 in
            /// order.
            /// </summary>
            ELVEVIO_GT_REQ_NONE = -1,
            ELVEVIO_GT_REQ_INSTALL_REG, // install new game
            ELVEVIO_GT_REQ_GAME_LIMIT_GET, // get user limit
            ELVEVIO_GT_REQ_GAME_LIMIT_DEC // use one coin
        };

        public enum eTeltevelGameID
        {
            ELVEVIO_GAMEID_ZOMBIEATTACK = 0,
            ELVEVIO_GAMEID_TOYBOTDIARIES_1 = 1,
            ELVEVIO_GAMEID_TOYBOTDIARIES_2 = 2,
            ELVEVIO_GAMEID_TOYBOTDIARIES_3 = 3,
            ELVEVIO_GAMEID_FREEBALLIN = 4,
            ELVEVIO_GAMEID_STARHOGS = 5,
            ELVEVIO_GAMEID_ADD = 6,
            ELVEVIO_GAMEID_PLUMMET = 7,

            ELVEVIO_GAMEID_IMPLODE = 13, // Implode
            ELVEVIO_GAMEID_IMPLODENATURE = 15, // Implode Nature
        };

        public static bool reqInstallTracking(eTeltevelGameID eGameID, bool bIsLiteVersion)
        {
            // Passes version 0 when the caller gives no version.
            return reqInstallTracking(eGameID, bIsLiteVersion, 0);
        }
        public static bool reqInstallTracking(eTeltevelGameID eGameID, bool bIsLiteVersion, int iVersion)
        {
            return true;
        }
    }
}
