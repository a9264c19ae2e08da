using System.Collections.Generic;
using Escape;
using ELVEVIO;
using Xunit;
using V = Escape.EscapeGameManager.eView;

namespace Escape.Tests
{
    /// <summary>
    /// The shipped data through the game's own readers, as the running game loaded it.
    /// </summary>
    [Collection(GameCollection.NAME)]
    public class DataTests
    {
        private readonly GameFixture m_pGame;

        public DataTests(GameFixture pFixture)
        {
            m_pGame = pFixture;
            m_pGame.ToMenu();
        }

        private EscapeGameManager Game { get { return m_pGame.Game; } }

        [Fact]
        public void EveryLayoutHoldsTheNamesItsViewLooksUp()
        {
            Dictionary<itrHudView, string[]> pNames = new Dictionary<itrHudView, string[]>
            {
                { Game.MainMenu, new[] { "b:play", "b:options", "b:howToPlay", "b:m_btPurchase", "t:m_txtPlay", "t:m_txtOptions", "t:m_txtHowTo", "t:m_txtPurchase" } },
                { m_pGame.View(V.VIEW_SELECT_MODE), new[] { "b:m_btnIntro", "b:m_btnEasy", "b:m_btnMedium", "b:m_btnHard", "b:backBtn", "t:introText", "t:easyText", "t:mediumText", "t:hardText" } },
                { m_pGame.View(V.VIEW_HOWTO), new[] { "b:howToMain" } },
                { m_pGame.View(V.VIEW_GAME), new[] { "t:completeText", "b:nextBtn", "b:retryBtn", "b:menuBtn", "b:helpBtn", "b:swipeBtn" } },
                { m_pGame.View(V.VIEW_PAUSE), new[] { "b:resumeBtn", "b:m_btNext", "b:m_btOptions", "b:m_btRetry", "b:m_btSolution", "b:m_btQuitGame", "b:m_btPurchase" } },
                { Game.OptionsView, new[] { "b:m_btBack", "t:soundText", "t:aboutText" } },
                { m_pGame.View(V.VIEW_PREV_DATA), new[] { "b:m_btResume", "b:m_btNewGame", "t:m_txtPrevLevel", "t:m_txtResume" } },
                { Game.GetGenericPopupView(), new[] { "t:m_txtTitle", "t:m_txtDescription", "b:m_btOk", "b:m_btCancel", "i:m_imgBg", "i:m_imgBlackBg" } },
                { Game.UpsellPopup, new[] { "t:m_txtTitle", "t:m_txtDescription", "b:m_btLater", "b:m_btPurchase" } },
            };
            foreach (KeyValuePair<itrHudView, string[]> pView in pNames)
            {
                foreach (string sName in pView.Value)
                {
                    uint iHash = elvevioHash.hashValue(sName.Substring(2));
                    object pElement = sName[0] == 'b' ? pView.Key.getButtonByName(iHash)
                        : sName[0] == 't' ? (object)pView.Key.getTextByName(iHash) : pView.Key.getImageByName(iHash);
                    Assert.True(pElement != null, pView.Key.GetType().Name + " has no " + sName);
                }
            }
        }

        [Fact]
        public void EachIntroLevelIsWonByItsStoredAnswer()
        {
            bool[] bWon = new bool[20];
            m_pGame.StartIntro();
            for (int i = 0; i < 21 && System.Array.IndexOf(bWon, false) >= 0; ++i)
            {
                int iLevel = Game.getLevelNum();
                m_pGame.HopAll(Board.Read().Answer());
                Assert.Equal(1, Game.getTilesLeft());
                Assert.Equal(escPlayer.PLAYER_STATE_DEAD_WIN, Game.getPlayer().GetState());
                bWon[iLevel] = true;
                m_pGame.Tap(V.VIEW_GAME, "nextBtn");
                if (iLevel == 19)
                {
                    m_pGame.UntilOrFail(delegate { return m_pGame.Current == Game.UpsellPopup; }, "the upsell after the intro");
                    // select mode shows the upsell again from its next update (intro score 20)
                    m_pGame.Frames(2);
                    m_pGame.Tap(Game.UpsellPopup, "m_btLater");
                    m_pGame.Tap(V.VIEW_SELECT_MODE, "m_btnIntro");
                }
                m_pGame.WaitPlay("the next intro level");
            }
            Assert.DoesNotContain(false, bWon);
            m_pGame.QuitToMenu();
        }
    }
}
