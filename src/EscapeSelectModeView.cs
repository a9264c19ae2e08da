/*
 * Drives the difficulty-select screen, a view built by createInstance that binds five static
 * button callbacks to hashed control names. LoadData runs once until ClearObjects resets it; it
 * finds the buttons and score texts in the loaded layout and sets localized titles. initImages
 * then fills the score texts, so it needs LoadData first. Mode callbacks either start a new game
 * in the chosen mode and close the view, or in trial mode push the upsell popup instead; an upsell
 * raised by initImages waits in a flag until the next Update.
 */
using System.Text;
using ELVEVIO;

namespace Escape
{
    public class EscapeSelectModeView : itrBaseView
    {
        /// <summary>
        /// Indexes m_pTxt; TXT_COUNT is the array length, not a text.
        /// </summary>
        private enum eText
        {
            TXT_INTRO = 0,
            TXT_EASY,
            TXT_MEDIUM,
            TXT_HARD,
            TXT_COUNT,
        };

        /// <summary>
        /// Set by LoadData and cleared by ClearObjects, so layout lookups happen once per load.
        /// </summary>
        private bool m_bLoaded;
        /// <summary>
        /// Set by initImages and consumed by Update, which pushes the popup once and clears the
        /// flag.
        /// </summary>
        private bool m_bShowUpsell;

        private itrUIObjectText[] m_pTxt = new itrUIObjectText[(int)eText.TXT_COUNT];

        public bool IsLoaded { get { return m_bLoaded; } }

        //----------------------------------------------------------------------------
        // Callbacks
        //----------------------------------------------------------------------------

        public static new void introPressed(object sender)
        {
            // Each callback receives the pressed button as sender and closes that button's parent
            // view, which is this screen.
            EscapeGameManager.getInstance().soundMenuForward();
            EscapeGameManager.getInstance().setGameMode(EscapeGameManager.eGameMode.GAME_MODE_INTRO);
            // The level number is stepped back by one before the new-game state is set; intro has
            // no trial-mode check.
            EscapeGameManager.getInstance().setLevelNum(EscapeGameManager.getInstance().getLevelNum() - 1);
            EscapeGameManager.getInstance().setGameState(EscapeGameManager.eGameState.GAME_STATE_NEW_GAME);
            ((itrBaseView)((itrUIObjectButton)sender).getParent()).close();
        }

        public static new void easyPressed(object sender)
        {
            EscapeGameManager.getInstance().soundMenuForward();
            // In trial mode the popup is given the chosen mode and pushed over this view, which
            // stays open; otherwise the game starts in easy mode.
            if (MainApp.getInstance.IsTrialMode())
            {
                EscapeGameManager.getInstance().UpsellPopup.setPopupState(EscapeUpsellPopup.eUpsellState.UPSELL_STATE_EASY);
                ViewManager.getInstance().pushView(EscapeGameManager.getInstance().UpsellPopup, false);
            }
            else
            {
                EscapeGameManager.getInstance().setGameMode(EscapeGameManager.eGameMode.GAME_MODE_EASY);
                EscapeGameManager.getInstance().setGameState(EscapeGameManager.eGameState.GAME_STATE_NEW_GAME);
                ((itrBaseView)((itrUIObjectButton)sender).getParent()).close();
            }
        }

        public static new void mediumPressed(object sender)
        {
            EscapeGameManager.getInstance().soundMenuForward();
            // Same trial-mode split as easyPressed, for medium.
            if (MainApp.getInstance.IsTrialMode())
            {
                EscapeGameManager.getInstance().UpsellPopup.setPopupState(EscapeUpsellPopup.eUpsellState.UPSELL_STATE_MEDIUM);
                ViewManager.getInstance().pushView(EscapeGameManager.getInstance().UpsellPopup, false);
            }
            else
            {
                EscapeGameManager.getInstance().setGameMode(EscapeGameManager.eGameMode.GAME_MODE_MEDIUM);
                EscapeGameManager.getInstance().setGameState(EscapeGameManager.eGameState.GAME_STATE_NEW_GAME);
                ((itrBaseView)((itrUIObjectButton)sender).getParent()).close();
            }
        }

        public static new void hardPressed(object sender)
        {
            EscapeGameManager.getInstance().soundMenuForward();
            // Same trial-mode split as easyPressed, for hard.
            if (MainApp.getInstance.IsTrialMode())
            {
                EscapeGameManager.getInstance().UpsellPopup.setPopupState(EscapeUpsellPopup.eUpsellState.UPSELL_STATE_HARD);
                ViewManager.getInstance().pushView(EscapeGameManager.getInstance().UpsellPopup, false);
            }
            else
            {
                EscapeGameManager.getInstance().setGameMode(EscapeGameManager.eGameMode.GAME_MODE_HARD);
                EscapeGameManager.getInstance().setGameState(EscapeGameManager.eGameState.GAME_STATE_NEW_GAME);
                ((itrBaseView)((itrUIObjectButton)sender).getParent()).close();
            }
        }

        public static new void backPressed(object sender)
        {
            // Plays the back sound and only closes the view; game state is left unchanged.
            EscapeGameManager.getInstance().soundMenuBack();
            ((itrBaseView)((itrUIObjectButton)sender).getParent()).close();
        }

        private EscapeSelectModeView() 
        {
        }

        ~EscapeSelectModeView() 
        {
            ClearObjects();
        }

        public static new EscapeSelectModeView createInstance()
        {
            EscapeSelectModeView pView = new EscapeSelectModeView();
            if (pView == null)
            {
                return null;
            }

            // Callbacks are registered under hashed names, so renaming a string here changes the
            // key the callback is stored under.
            pView.setFunction(new FUNC_PTR(introPressed), elvevioHash.hashValue("intro"));

            pView.setFunction(new FUNC_PTR(easyPressed), elvevioHash.hashValue("easy"));
            pView.setFunction(new FUNC_PTR(mediumPressed), elvevioHash.hashValue("medium"));
            pView.setFunction(new FUNC_PTR(hardPressed), elvevioHash.hashValue("hard"));
            pView.setFunction(new FUNC_PTR(backPressed), elvevioHash.hashValue("modeBack"));

            // Texts start null and are filled only by LoadData.
            for (int i = 0; i < (int)eText.TXT_COUNT; ++i)
            {
                pView.m_pTxt[i] = null;
            }

            pView.m_bOpaque = true;
            return pView;
        }

        public override void LoadData(FileIO pFile)
        {
            // A second LoadData is ignored until ClearObjects clears the flag.
            if (m_bLoaded == true)
            {
                return;
            }

            base.LoadData(pFile);
            itrUIObjectButton pButton;

            // Lookups are not null-checked; a name missing from the layout throws
            // NullReferenceException at setTitle.
            pButton = getButtonByName(elvevioHash.hashValue("m_btnIntro"));
            pButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_INTRO));
            
            pButton = getButtonByName(elvevioHash.hashValue("m_btnEasy"));
            pButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_EASY));
            
            pButton = getButtonByName(elvevioHash.hashValue("m_btnMedium"));
            pButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_MEDIUM));
            
            pButton = getButtonByName(elvevioHash.hashValue("m_btnHard"));
            pButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_HARD));

            pButton = getButtonByName(elvevioHash.hashValue("backBtn"));
            pButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_BACK));

            // These references are what initImages writes the scores into.
            m_pTxt[(int)eText.TXT_INTRO] = getTextByName(elvevioHash.hashValue("introText"));
            m_pTxt[(int)eText.TXT_EASY] = getTextByName(elvevioHash.hashValue("easyText"));
            m_pTxt[(int)eText.TXT_MEDIUM] = getTextByName(elvevioHash.hashValue("mediumText"));
            m_pTxt[(int)eText.TXT_HARD] = getTextByName(elvevioHash.hashValue("hardText"));

            m_bLoaded = true;
        }

        public override void ClearObjects()
        {
            base.ClearObjects();
            // Text references are dropped with the base objects, so a later LoadData looks them up
            // again.
            m_pTxt[(int)eText.TXT_INTRO] = null;
            m_pTxt[(int)eText.TXT_EASY] = null;
            m_pTxt[(int)eText.TXT_MEDIUM] = null;
            m_pTxt[(int)eText.TXT_HARD] = null;
            m_bLoaded = false;
        }

        //----------------------------------------------------------------------------

        public override void Update(float fTimeElapsed)
        {
            base.Update(fTimeElapsed);
            if (m_bShowUpsell)
            {
                ViewManager.getInstance().pushView(EscapeGameManager.getInstance().UpsellPopup, false);
                m_bShowUpsell = false;
            }
        }

        public override void onDeviceButtonBack()
        {
            // Passes the on-screen back button as sender so backPressed can reach this view
            // through its parent.
            backPressed(getButtonByName(elvevioHash.hashValue("backBtn")));
        }
        
        public override void initImages()
        {
            base.initImages();
            // The intro score is shown out of the intro level count.
            m_pTxt[(int)eText.TXT_INTRO].setText(EscapeGameManager.getInstance().getIntroScore().ToString() + "/" + (int)EscapeGameManager.eGridParams.PARAM_INTRO_LEVELS_COUNT);
            m_pTxt[(int)eText.TXT_EASY].setText(EscapeGameManager.getInstance().getEasyScore().ToString());
            m_pTxt[(int)eText.TXT_MEDIUM].setText(EscapeGameManager.getInstance().getMediumScore().ToString());
            m_pTxt[(int)eText.TXT_HARD].setText(EscapeGameManager.getInstance().getHardScore().ToString());
            // Upsell is flagged only in trial mode when the intro score equals exactly 20; the
            // push waits for Update.
            if (MainApp.getInstance.IsTrialMode() && EscapeGameManager.getInstance().getIntroScore() == 20)
            {
                m_bShowUpsell = true;
            }
        }
    }
}
