/*
 * Drives the in-game exit menu. createInstance binds four static click handlers to hashed names,
 * and LoadData fills in button titles, then, outside trial mode, shifts the buttons left and hides
 * the purchase button. The handlers work through the EscapeGameManager and ViewManager singletons:
 * resume closes this view, while achievements and options push other views on top.
 * m_bOptionsVisited links optionsPressed to close, so the next close skips unpausing sounds and
 * resetting input.
 */
using System.Text;
using Microsoft.Xna.Framework;
using ELVEVIO;

namespace Escape
{
    public class EscapeExitGameView : itrBaseView
    {
        /// <summary>
        /// Cached by LoadData so onPurchaseFullVersion can hide the purchase button later; it is
        /// null before loading and after ClearObjects.
        /// </summary>
        private itrUIObjectButton m_pBtnPurchaseGame;
        private bool m_bOptionsVisited;
        /// <summary>
        /// Makes LoadData run only once until ClearObjects resets it.
        /// </summary>
        private bool m_bLoaded;

        public bool IsLoaded
        { get { return m_bLoaded; } }


        #region CREATE_FUNCTIONS
        public static void resumePressed(object sender)
        {
            // Ignores presses unless this menu is the top view, so a tap that reaches it while
            // another view is pushed on top does nothing.
            if (ViewManager.getInstance().getCurrentView() != EscapeGameManager.getInstance().ExitGameView)
                return;
            EscapeGameManager.getInstance().soundMenuForward();
            
            EscapeGameManager.getInstance().ExitGameView.close();
        }

        public static void achievementsPressed(object sender)
        {
            EscapeGameManager.getInstance().soundMenuForward();
            ViewManager.getInstance().pushView(EscapeGameManager.getInstance().AchievementsView, true);
        }

        public static void optionsPressed(object sender)
        {
            // The sender must be a button whose parent is this view; otherwise these casts throw.
            itrUIObjectButton pButton = (itrUIObjectButton)sender;
            EscapeExitGameView pView = (EscapeExitGameView)pButton.getParent(); 
            
            if (ViewManager.getInstance().getCurrentView() != pView)
                return;
            // The next close() reads this flag and skips unpausing sounds and resetting input.
            pView.m_bOptionsVisited = true;
            // Input is reset here because the following close() will skip its own reset.
            pView.ResetInput();
            EscapeGameManager.getInstance().soundMenuForward();
            ViewManager.getInstance().pushView(EscapeGameManager.getInstance().GetOptionsView(), true);
        }

        public static void purchasePressed(object sender)
        {    
            EscapeGameManager.getInstance().soundMenuForward();
            MainApp.getInstance.ShowMarketplace();
            
        }
        #endregion

        /// <summary>
        /// Each handler is registered under the hash of its name string, so a button wired to that
        /// hash calls the matching static method.
        /// </summary>
        public static EscapeExitGameView createInstance()
        {
            EscapeExitGameView pView = new EscapeExitGameView();
            if (pView == null)
                return null;
            pView.setFunction(new FUNC_PTR(resumePressed), ELVEVIO.elvevioHash.hashValue("resumeGame"));
            pView.setFunction(new FUNC_PTR(achievementsPressed), ELVEVIO.elvevioHash.hashValue("achievements"));
            pView.setFunction(new FUNC_PTR(purchasePressed), ELVEVIO.elvevioHash.hashValue("purchaseGame"));
            pView.setFunction(new FUNC_PTR(optionsPressed), ELVEVIO.elvevioHash.hashValue("helpOptions"));
            
            return pView;
        }

        public override void Render()
        {
            base.Render();
        }

        public override void ClearObjects()
        {
            base.ClearObjects();
            // Dropping the cached button and clearing the flag lets the next LoadData look the
            // buttons up again.
            m_pBtnPurchaseGame = null;
            m_bLoaded = false;
        }

        public override void LoadData(FileIO pFile)
        {
            // A second call while loaded returns at once, so the position shifts below are never
            // applied twice.
            if (m_bLoaded)
                return;
            base.LoadData(pFile);
            bool bIsTrial = MainApp.getInstance.IsTrialMode(); 
            itrUIObjectText pText;
            itrUIObjectButton pButton;
            pText = this.getTextByName(ELVEVIO.elvevioHash.hashValue("m_txtTitle"));

            pButton = this.getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btResume"));
            pButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_RESUME));

            // In the full version the resume button moves 15 and then 25 units left, ending 40
            // units left of its loaded X.
            if (!bIsTrial)
                pButton.setPosition(new Vector2(pButton.getPosition().X - 15.0f, pButton.getPosition().Y));

            if(!bIsTrial)
                pButton.setPosition(new Vector2(pButton.getPosition().X - 25.0f, pButton.getPosition().Y));

            pButton = this.getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btAchievements"));
            pButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_ACHIEVEMENTS));

            if (!bIsTrial)
                pButton.setPosition(new Vector2(pButton.getPosition().X - 45.0f, pButton.getPosition().Y));

            pButton = this.getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btOptions"));
            pButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_HELP_OPTIONS));

            if (!bIsTrial)
                pButton.setPosition(new Vector2(pButton.getPosition().X - 35.0f, pButton.getPosition().Y));
            
            m_pBtnPurchaseGame = this.getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btPurchase"));
            // In trial mode the purchase button stays visible for purchasePressed.
            if (!bIsTrial)
                m_pBtnPurchaseGame.setHidden(true);

            m_bLoaded = true; 
        }

        public override void initImages()
        {
            base.initImages();
        }

        public override void releaseImages()
        {
            base.releaseImages();
            // After the base release, this asks the game manager to load the achievements view as
            // a HUD view, passing 0.
            EscapeGameManager.getInstance().LoadHudView(EscapeGameManager.getInstance().AchievementsView, 0);
        }

        public override void close()
        {
            // Sounds and input are left alone if options were opened from this menu since it was
            // last closed.
            if(!m_bOptionsVisited)
            {
                EngineManager.Instance.GetAudioManager().UnPauseSounds(); 
                ResetInput();
            }
            m_bOptionsVisited = false;
            // Physics input is turned back on at every close, whether or not options were visited.
            PhysicsView.getInstance().PhysInput = true;
            base.close();
        }

        public override void onDeviceButtonBack()
        {
            // Back acts like resume: resumePressed ignores its sender and only closes when this
            // view is on top.
            resumePressed(getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btResume")));
        }

        /// <summary>
        /// Called once the full version is bought, this hides and disables the purchase button; if
        /// LoadData has not run, nothing happens.
        /// </summary>
        public void onPurchaseFullVersion()
        {
            if (m_pBtnPurchaseGame != null)
            {
                m_pBtnPurchaseGame.setEnable(false);
                m_pBtnPurchaseGame.setHidden(true);
            }

        }
    }
}
