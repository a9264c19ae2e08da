/*
 * Runs the in-game pause menu. createInstance registers seven callbacks under hashed names, and
 * LoadData titles the buttons and, when the app is not in trial mode, hides and disables the
 * purchase button. Most handlers close the view through the sender button's parent, set the next
 * game state, play a click and clear the pause flag. Options instead pushes the options view over
 * this one, and purchase only opens the marketplace. The device back button behaves like Resume.
 */
using System;
using System.Text;
using ELVEVIO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Escape {
    public class PauseView:itrBaseView {
        /// <summary>
        /// The sender must be a button whose parent is an itrBaseView. The pause flag is cleared
        /// before close returns to the previous view.
        /// </summary>
        public static void resumePressed(Object sender) {
            EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_CLICK);

            EscapeGameManager.getInstance().setPaused(false);

            ((itrBaseView)((itrUIObjectButton)(sender)).getParent()).close();
        }

        /// <summary>
        /// The restart state is set before setPaused(false), so the game leaves pause with the
        /// restart already requested.
        /// </summary>
        public static void retryPressed(Object sender) {
            ((itrBaseView)((itrUIObjectButton)(sender)).getParent()).close();
            EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_CLICK);
            EscapeGameManager.getInstance().setGameState(EscapeGameManager.eGameState.GAME_STATE_RESTART);
            EscapeGameManager.getInstance().setPaused(false);
        }

        /// <summary>
        /// Same flow as retry, but it requests GAME_STATE_NEW_GAME.
        /// </summary>
        public static void nextPressed(Object sender) {
            ((itrBaseView)((itrUIObjectButton)(sender)).getParent()).close();
            EscapeGameManager.getInstance().setGameState(EscapeGameManager.eGameState.GAME_STATE_NEW_GAME);
            EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_CLICK);
            EscapeGameManager.getInstance().setPaused(false);
        }

        /// <summary>
        /// The pause view stays open under the options view and is not closed here.
        /// </summary>
        public static void optionsPressed(Object sender) {
            EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_CLICK);
            ViewManager.getInstance().pushView(
                EscapeGameManager.getInstance().GetHudView(EscapeGameManager.eView.VIEW_OPTIONS), false);
        }

        public static void quitPressed(Object sender) 
        {
        	((itrBaseView)((itrUIObjectButton)(sender)).getParent()).close();
            // A won level in an intro mode counts as finishing that intro, so the level number
            // advances before the attempt is stored.
            if (escPlayer.PLAYER_STATE_DEAD_WIN ==
                EscapeGameManager.getInstance().getPlayer().GetState())
            {
                if (EscapeGameManager.eGameMode.GAME_MODE_INTRO ==
                    EscapeGameManager.getInstance().getGameMode() ||
                    EscapeGameManager.eGameMode.GAME_MODE_INTRO_2 ==
                    EscapeGameManager.getInstance().getGameMode() ||
                    EscapeGameManager.eGameMode.GAME_MODE_INTRO_3 ==
                    EscapeGameManager.getInstance().getGameMode())
            	{
            		EscapeGameManager.getInstance().setLevelNum(EscapeGameManager.getInstance().getLevelNum() + 1);
            		EscapeGameManager.getInstance().saveIntroAttempt();
            	}
            }
            // The game is saved, whether or not the intro step above ran, before the view stack is
            // popped back to the main menu and the menu state is set.
            EscapeGameManager.getInstance().saveGame();
            EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_CLICK);
            ViewManager.getInstance().popTillView((itrBaseView)EscapeGameManager.getInstance().GetHudView(EscapeGameManager.eView.VIEW_MAIN_MENU));
            EscapeGameManager.getInstance().setGameState(EscapeGameManager.eGameState.GAME_STATE_MENU);
            EscapeGameManager.getInstance().setPaused(false);
            
        }

        /// <summary>
        /// Same flow as retry, but it requests a restart that also shows the answer.
        /// </summary>
        public static void solutionPressed(Object sender) {
            ((itrBaseView)((itrUIObjectButton)(sender)).getParent()).close();
            EscapeGameManager.getInstance().setGameState(EscapeGameManager.eGameState.GAME_STATE_RESTART_AND_SHOW_ANSWER);
            EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_CLICK);
            EscapeGameManager.getInstance().setPaused(false);
        }

        /// <summary>
        /// Leaves the pause view open and the game paused while the marketplace is shown.
        /// </summary>
        public static void purchasePressed(Object sender) 
        {
        	EscapeGameManager.getInstance().soundMenuForward();
            MainApp.getInstance.ShowMarketplace();
        }

        /// <summary>
        /// Unlike OptionsView, no layout is loaded here; LoadData receives the file later.
        /// m_bOpaque marks the view as opaque.
        /// </summary>
        public static new PauseView createInstance() {
            PauseView pView = new PauseView();
            if (pView == null) {
                return null;
            }
            pView.setFunction(resumePressed, elvevioHash.hashValue("resume"));
            pView.setFunction(solutionPressed, elvevioHash.hashValue("showSolution"));
            pView.setFunction(retryPressed, elvevioHash.hashValue("pauseRetryLevel"));
            pView.setFunction(nextPressed, elvevioHash.hashValue("pauseNextLevel"));
            pView.setFunction(optionsPressed, elvevioHash.hashValue("pauseOptions"));
            pView.setFunction(quitPressed, elvevioHash.hashValue("quitGame"));
            pView.setFunction(purchasePressed, elvevioHash.hashValue("purchaseGame"));
            pView.m_bOpaque = true; 
            return pView;
        }

        public override void Render() {
            base.Render();
        }

        public override void ClearObjects() {
            base.ClearObjects();
            m_bLoaded = false;
        }

        private bool m_bLoaded = false;
        public bool IsLoaded { get { return m_bLoaded; } }
        /// <summary>
        /// Each looked-up button is used without a null check, so every one of these names must
        /// exist in the loaded layout. m_bLoaded keeps the lookups to one run until ClearObjects.
        /// </summary>
        public override void LoadData(FileIO pFile) {
            if (IsLoaded) {
                return;
            }
            base.LoadData(pFile);
            itrUIObjectButton pButton;
            pButton = getButtonByName(elvevioHash.hashValue("resumeBtn"));
            pButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_RESUME));

            pButton = getButtonByName(elvevioHash.hashValue("m_btNext"));
            pButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_NEXT));

            pButton = getButtonByName(elvevioHash.hashValue("m_btOptions"));
            pButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_HELP_OPTIONS));

            pButton = getButtonByName(elvevioHash.hashValue("m_btRetry"));
            pButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_RETRY));

            pButton = getButtonByName(elvevioHash.hashValue("m_btSolution"));
            pButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_SOLUTION));

            pButton = getButtonByName(elvevioHash.hashValue("m_btQuitGame"));
            pButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_QUIT));

            // In trial mode the purchase button stays visible and enabled.
            if (!MainApp.getInstance.IsTrialMode())
            {
                pButton = getButtonByName(elvevioHash.hashValue("m_btPurchase"));
                pButton.setHidden(true);
                pButton.setEnable(false);

            }


            m_bLoaded = true;
            return;
        }


        public override void initImages() {
            base.initImages();
        }

        public override void releaseImages() {
            base.releaseImages();
        }

        public override void close() {
            base.close();
        }

        /// <summary>
        /// Passes the resume button as sender so that resumePressed can close this view through its
        /// parent.
        /// </summary>
        public override void onDeviceButtonBack() {
            resumePressed(getButtonByName(elvevioHash.hashValue("resumeBtn")));
        }

        /// <summary>
        /// Hides the purchase button in the same way LoadData does outside trial mode, and is
        /// skipped if the layout has no such button.
        /// </summary>
        public void onPurchaseFullVersion() {
            itrUIObjectButton pButton = getButtonByName(elvevioHash.hashValue("m_btPurchase"));
            if (pButton != null) {
                pButton.setEnable(false);
                pButton.setHidden(true);
            }
        }
    }
}
