// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices sign-in and achievements (Gamer,
// SignedInGamer, AchievementCollection, Achievement). Sign-in is not rebuilt: nobody is signed in.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Xna.Framework.GamerServices
{
    public abstract class Gamer
    {
        static readonly SignedInGamerCollection s_pSignedInGamers = new SignedInGamerCollection();

        public static SignedInGamerCollection SignedInGamers
        {
            get { return s_pSignedInGamers; }
        }
    }

    public class SignedInGamerCollection
    {
        public int Count
        {
            // Always 0 in this stub, so no gamer is ever signed in, unlike XNA.
            get { return 0; }
        }

        public SignedInGamer this[PlayerIndex index]
        {
            get { return null; }
        }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get; }
    }

    public class SignedInGamer : Gamer
    {
        readonly GamerPrivileges m_pPrivileges = new GamerPrivileges();

        public GamerPrivileges Privileges
        {
            get { return m_pPrivileges; }
        }

        public bool IsGuest { get; }

        public AchievementCollection GetAchievements()
        {
            return new AchievementCollection();
        }

        public IAsyncResult BeginGetAchievements(AsyncCallback callback, object state)
        {
            // Returns null and never calls the callback, unlike XNA, which returns an IAsyncResult
            // and calls back when the request is done.
            return null;
        }

        public AchievementCollection EndGetAchievements(IAsyncResult result)
        {
            return new AchievementCollection();
        }

        public IAsyncResult BeginAwardAchievement(string achievementKey, AsyncCallback callback, object state)
        {
            return null;
        }

        public void EndAwardAchievement(IAsyncResult result)
        {
        }
    }

    public class AchievementCollection
    {
        readonly List<Achievement> m_pAchievements = new List<Achievement>();

        public int Count
        {
            get { return m_pAchievements.Count; }
        }

        public Achievement this[int index]
        {
            get { return m_pAchievements[index]; }
        }
    }

    public class Achievement
    {
        public string Key { get; }

        public bool IsEarned { get; }

        public Stream GetPicture()
        {
            return null;
        }
    }
}
