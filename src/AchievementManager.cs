/*
 * Awards platform achievements to the first signed-in gamer. A static factory builds a list with
 * one keyed entry per achievement value, in enum order, so an enum value can be used directly as a
 * list index. awardAchievement filters out invalid values, trial mode, absent or guest gamers and
 * keys already earned, then starts an asynchronous award. The static callback completes the award
 * and raises the AchievementAwarded flag on the game manager's instance; the achievements view
 * reads that flag to decide whether to fetch its list again.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

namespace Escape
{
    public class AchievementManager
    {
        /// <summary>
        /// One achievement entry: the key string sent to the award call and the enum value it
        /// belongs to. Both start unset and are filled in by setup.
        /// </summary>
        private class Achievement
        {
            public String m_sAchievementKey;
            public eAchievement m_eAchievmentType;

            public Achievement()
            {
                this.m_sAchievementKey = null;
                this.m_eAchievmentType = eAchievement.ACHV_INVALID;
            }
        };

        /// <summary>
        /// The real values run from 0 to ACHV_COUNT - 1, which is six achievements. ACHV_INVALID is
        /// -1, so it never maps to a list slot. ACHV_COUNT bounds both the list building and the
        /// award range check.
        /// </summary>
        public enum eAchievement
        {
            ACHV_INVALID = -1,
            ACHV_5_ZONES_UNLOCKED,
            ACHV_10_ZONES_UNLOCKED,
            ACHV_15_ZONES_UNLOCKED,
            ACHV_5_ZONES_ALL_APLUS,
            ACHV_10_ZONES_ALL_APLUS,
            ACHV_15_ZONES_ALL_APLUS,
            ACHV_COUNT
        };

        /// <summary>
        /// Set true by AchievementCallback once an award completes without throwing; while it is
        /// true, the achievements view fetches its list again.
        /// </summary>
        public bool AchievementAwarded
        {
            get
            {
                return this.m_bAchievementAwarded;
            }

            set
            {
                this.m_bAchievementAwarded = value;
            }
        }

        private List<Achievement> m_pAchievements;
        private bool m_bAchievementAwarded;

        /// <summary>
        /// setup appends into m_pAchievements, so the list must exist before setup is called.
        /// </summary>
        public static AchievementManager createInstance()
        {
            AchievementManager mgr = new AchievementManager();
            if (mgr == null)
            {
                return null;
            }

            mgr.m_pAchievements = new List<Achievement>();

            mgr.setup();

            return mgr;
        }

        private void setup()
        {
            // Appends in enum order, so entry i has type i; for example, ACHV_10_ZONES_UNLOCKED is
            // 1 and lands at index 1 with key "10 zones unlocked".
            for (int i = 0; i < (int)eAchievement.ACHV_COUNT; i++)
            {
                Achievement a = new Achievement();
                a.m_eAchievmentType = (eAchievement)i;

                switch (a.m_eAchievmentType)
                {
                    case eAchievement.ACHV_5_ZONES_UNLOCKED:
                        a.m_sAchievementKey = "5 zones unlocked";
                        break;
                    case eAchievement.ACHV_10_ZONES_UNLOCKED:
                        a.m_sAchievementKey = "10 zones unlocked";
                        break;
                    case eAchievement.ACHV_15_ZONES_UNLOCKED:
                        a.m_sAchievementKey = "15 zones unlocked";
                        break;
                    case eAchievement.ACHV_5_ZONES_ALL_APLUS:
                        a.m_sAchievementKey = "5 zones a plus";
                        break;
                    case eAchievement.ACHV_10_ZONES_ALL_APLUS:
                        a.m_sAchievementKey = "10 zones a plus";
                        break;
                    case eAchievement.ACHV_15_ZONES_ALL_APLUS:
                        a.m_sAchievementKey = "15 zones a plus";
                        break;
                }

                this.m_pAchievements.Add(a);
            }
        }

        public void awardAchievement(eAchievement achievement)
        {
            // Rejects -1 and anything at or above ACHV_COUNT before the value is used as a list
            // index.
            if (achievement == eAchievement.ACHV_INVALID ||
                achievement >= eAchievement.ACHV_COUNT)
            {
                return;
            }

            if (Gamer.SignedInGamers.Count == 0 ||
                MainApp.getInstance.IsTrialMode())
            {
                return;
            }

            SignedInGamer gamer = Gamer.SignedInGamers[PlayerIndex.One];

            if (gamer.IsGuest)
            {
                return;
            }

            Achievement a = (Achievement)this.m_pAchievements[(int)achievement];
            // Reads the gamer's achievements synchronously. A matching key that is already earned
            // ends the call; an unearned match, or no match at all, falls through to the award
            // request.
            AchievementCollection achievements = gamer.GetAchievements();
            for (int i = 0; i < achievements.Count; i++)
            {
                if (achievements[i].Key == a.m_sAchievementKey)
                {
                    if (achievements[i].IsEarned == false)
                    {
                        break;
                    }
                    else
                        return;
                }
            }

            // The state carries the gamer so that the callback can complete the request on the
            // same object.
            AchievementState result = new AchievementState();
            result.m_pAchievement = a;
            result.m_pGamer = gamer;

            gamer.BeginAwardAchievement(a.m_sAchievementKey, new AsyncCallback(AchievementCallback), result);
        }

        /// <summary>
        /// If EndAwardAchievement throws, the exception is swallowed and AchievementAwarded keeps
        /// its previous value.
        /// </summary>
        public static void AchievementCallback(IAsyncResult result) 
        {
            AchievementState state = (AchievementState)result.AsyncState;

            if (result.IsCompleted)
            {
                try
                {
                    state.m_pGamer.EndAwardAchievement(result);
                    EscapeGameManager.getInstance().getAchievementMgr().AchievementAwarded = true;
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// Passed as AsyncState to BeginAwardAchievement and cast back in AchievementCallback.
        /// </summary>
        private class AchievementState
        {
            public Achievement m_pAchievement;
            public SignedInGamer m_pGamer;
        };
    }
}
