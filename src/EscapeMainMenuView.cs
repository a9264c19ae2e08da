/*
 * Runs the title menu: an animated character stands on one of four ripple tiles while the player
 * picks play, how-to, options or purchase. A small state machine drives the screen. In menu state
 * the character and the three plain ripples animate. Pressing play switches to play state, which
 * slides the character left and runs the first ripple's play animation; when that animation
 * finishes, the saved-game file decides which view comes next and exit state freezes all
 * animation. initImages and resume return everything to menu state, and the full version hides the
 * purchase button and moves the other controls.
 */
namespace Escape
{
    using Microsoft.Xna.Framework;
    using ELVEVIO;

    public class EscapeMainMenuView :
        itrBaseView
    {
        private bool m_bLoaded;
        /// <summary>
        /// Four ripple positions: index 0 is drawn with the play-ripple animation data, and indices
        /// 1 to 3 all share the plain ripple data.
        /// </summary>
        private Vector2[] m_vecRipple = new Vector2[4];
        /// <summary>
        /// Update advances animations only in menu and play states, so exit state freezes the
        /// screen until initImages or resume resets it.
        /// </summary>
        private eMenuState m_eState = eMenuState.STATE_MENU;

        /// <summary>
        /// Indexed by eAnim, giving three slots, each paired with the controller data at the same
        /// index.
        /// </summary>
        private itlAnimationController[] m_pAnimController = new itlAnimationController[(int)eAnim.ANIM_COUNT];
        private itlAnimationControllerData[] m_pAnimControllerData = new itlAnimationControllerData[(int)eAnim.ANIM_COUNT];

        /// <summary>
        /// The character's position. It starts on ripple 0, and while playing its X drops by 5 on
        /// each Update call.
        /// </summary>
        private Vector2 m_vNorm;

        private itrUIObjectText m_pTxtPlay;
        private itrUIObjectText m_pTxtHowTo;
        private itrUIObjectText m_pTxtOptions;

        public bool IsLoaded
        {
            get
            {
                return this.m_bLoaded;
            }
        }

        private enum eAnim
        {
            ANIM_RIPPLE = 0,
            ANIM_RIPPLE_PLAY,
            ANIM_NORM,
            ANIM_COUNT
        };

        private enum eMenuState
        {
            STATE_MENU,
            STATE_PLAY,
            STATE_EXIT
        };

        private enum eButtons
        {
            BTN_PLAY = 0,
            BTN_HOWTO,
            BTN_OPTIONS,
            BTN_PURCHASE,
            BTN_COUNT
        };

        // any handlers here
        #region Handlers
        public static void playPressed(object sender)
        {
            EscapeGameManager.getInstance().soundMenuForward();

            // The handler is static, so it fetches the view from the game manager rather than from
            // the sender.
            EscapeMainMenuView pView = (EscapeMainMenuView)EscapeGameManager.getInstance().GetHudView(EscapeGameManager.eView.VIEW_MAIN_MENU);
            pView.m_eState = eMenuState.STATE_PLAY;

            // Both animations restart at frame 0; Update waits for the play ripple's animation to
            // end before leaving the menu.
            pView.m_pAnimControllerData[(int)eAnim.ANIM_NORM].SetActiveAnimation(AnimationConstants.ANI_ANIMID(22));
            pView.m_pAnimControllerData[(int)eAnim.ANIM_NORM].setFrame(0);

            pView.m_pAnimControllerData[(int)eAnim.ANIM_RIPPLE_PLAY].SetActiveAnimation(AnimationConstants.ANI_ANIMID(1025));
            pView.m_pAnimControllerData[(int)eAnim.ANIM_RIPPLE_PLAY].setFrame(0);
        }
        public static void howToPressed(object sender)
        {
            EscapeGameManager.getInstance().soundMenuForward();

            ViewManager.getInstance().pushView(EscapeGameManager.getInstance().GetHudView(EscapeGameManager.eView.VIEW_HOWTO), true);
        }
        public static void optionsPressed(object sender)
        {
            EscapeGameManager.getInstance().soundMenuForward();

            ViewManager.getInstance().pushView(EscapeGameManager.getInstance().GetHudView(EscapeGameManager.eView.VIEW_OPTIONS), true);
        }
        public static void achievementsPressed(object sender)
        {
            EscapeGameManager.getInstance().soundMenuForward();
        }
        public static void unlockFullGamePressed(object sender)
        {
            EscapeGameManager.getInstance().soundMenuForward();

            // go to in-game marketplace
            MainApp.getInstance.ShowMarketplace();
        }
        #endregion

        public static EscapeMainMenuView createInstance()
        {
            EscapeMainMenuView menu = new EscapeMainMenuView();
            if (menu == null)
            {
                return null;
            }

            // Handlers are registered under hashed names; the purchase handler uses "purchase".
            menu.setFunction(new FUNC_PTR(EscapeMainMenuView.playPressed), elvevioHash.hashValue("play"));
            menu.setFunction(new FUNC_PTR(EscapeMainMenuView.optionsPressed), elvevioHash.hashValue("options"));
            menu.setFunction(new FUNC_PTR(EscapeMainMenuView.howToPressed), elvevioHash.hashValue("howTo"));
            menu.setFunction(new FUNC_PTR(EscapeMainMenuView.unlockFullGamePressed), elvevioHash.hashValue("purchase"));

            // Trial layout: ripples sit at Y 390, 460, 530 and 595, which are steps of 70, 70 and
            // 65, and the character starts on ripple 0.
            menu.m_vecRipple[0] = new Vector2(-50.0f, 390.0f);
            menu.m_vecRipple[1] = new Vector2(-50.0f, 460.0f);
            menu.m_vecRipple[2] = new Vector2(-50.0f, 530.0f);
            menu.m_vecRipple[3] = new Vector2(-50.0f, 595.0f);
            menu.m_vNorm = new Vector2(-50.0f, 390.0f);

            menu.m_pAnimController[(int)eAnim.ANIM_NORM] = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_CHARACTER_NORM];
            menu.m_pAnimControllerData[(int)eAnim.ANIM_NORM] = menu.m_pAnimController[(int)eAnim.ANIM_NORM].ControllerData(0.0f);
            menu.m_pAnimController[(int)eAnim.ANIM_NORM].setScale(15.0f);

            // The ripple slot and the play-ripple slot are read from the same library entry, but
            // each keeps its own controller data, so their frames advance separately.
            menu.m_pAnimController[(int)eAnim.ANIM_RIPPLE] = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_TILE_AND_RIPPLES];
            menu.m_pAnimControllerData[(int)eAnim.ANIM_RIPPLE] = menu.m_pAnimController[(int)eAnim.ANIM_RIPPLE].ControllerData(0.0f);
            menu.m_pAnimController[(int)eAnim.ANIM_RIPPLE].setScale(15.0f);

            menu.m_pAnimController[(int)eAnim.ANIM_RIPPLE_PLAY] = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_TILE_AND_RIPPLES];
            menu.m_pAnimControllerData[(int)eAnim.ANIM_RIPPLE_PLAY] = menu.m_pAnimController[(int)eAnim.ANIM_RIPPLE_PLAY].ControllerData(0.0f);
            menu.m_pAnimController[(int)eAnim.ANIM_RIPPLE_PLAY].setScale(15.0f);

            menu.m_bOpaque = true;

            return menu;
        }

        public override void Render()
        {
            base.Render();

            // hsw holds half the screen width and height, so min and max span the screen around
            // the origin.
            Vector2 hsw = new Vector2(MainApp.getInstance.getActualScreenWidthHalf(), MainApp.getInstance.getActualScreenHeightHalf());
            Vector2 min = -hsw;
            Vector2 max = hsw;

            // Left and right come from the half-height and bottom and top from the half-width,
            // with depth 0 to 10. The world matrix then shifts by minus half the width and height
            // and applies PhysicsView's HUD rotation, so the positions below are measured from
            // that shifted origin.
            MainApp.getInstance.getHudEffect.Projection = Matrix.CreateOrthographicOffCenter(min.Y, max.Y, min.X, max.X, 0.0f, 10.0f);
            Matrix viewMatrix = Matrix.Multiply(Matrix.CreateTranslation(-MainApp.getInstance.getActualScreenWidthHalf(), -MainApp.getInstance.getActualScreenHeightHalf(), 0.0f), PhysicsView.getInstance().m_hudRotMatZero);
            MainApp.getInstance.getHudEffect.World = viewMatrix;

            // Ripple 0 is drawn first with its own data, then ripples 1 to 3 with the shared data,
            // and the character last so that it sits on top.
            this.m_pAnimController[(int)eAnim.ANIM_RIPPLE_PLAY].Render(false, this.m_vecRipple[0], 0.0f, 1.0f, 1.0f, 1.0f, ref this.m_pAnimControllerData[(int)eAnim.ANIM_RIPPLE_PLAY], 1.0f);

            for (int i = 1; i < 4; i++)
            {
                this.m_pAnimController[(int)eAnim.ANIM_RIPPLE].Render(false, this.m_vecRipple[i], 0.0f, 1.0f, 1.0f, 1.0f, ref this.m_pAnimControllerData[(int)eAnim.ANIM_RIPPLE], 1.0f);
            }

            // The first argument is true in every state except play; the character is drawn turned
            // by pi radians.
            this.m_pAnimController[(int)eAnim.ANIM_NORM].Render((!(this.m_eState == eMenuState.STATE_PLAY)), m_vNorm, MathHelper.Pi, 1.0f, 1.0f, 1.0f, ref this.m_pAnimControllerData[(int)eAnim.ANIM_NORM], 1.0f);
        }

        public override void Update(float fTimeElapsed)
        {
            if (this.m_eState == eMenuState.STATE_MENU)
            {
                // In menu state the play ripple is not advanced, so ripple 0 holds its frame. The
                // float time is truncated to int; for example, 16.7 becomes 16.
                this.m_pAnimController[(int)eAnim.ANIM_NORM].Update(ref this.m_pAnimControllerData[(int)eAnim.ANIM_NORM], (int)fTimeElapsed, false);
                this.m_pAnimController[(int)eAnim.ANIM_RIPPLE].Update(ref this.m_pAnimControllerData[(int)eAnim.ANIM_RIPPLE], (int)fTimeElapsed, false);
            }
            else if (this.m_eState == eMenuState.STATE_PLAY)
            {
                // for my parameterization we have to use a -. -X = <- and +X = ->
                this.m_vNorm.X -= 5.0f;

                // this order is done for correct rendering, ber careful.
                this.m_pAnimController[(int)eAnim.ANIM_NORM].Update(ref this.m_pAnimControllerData[(int)eAnim.ANIM_NORM], (int)fTimeElapsed, false);
                this.m_pAnimController[(int)eAnim.ANIM_RIPPLE_PLAY].Update(ref this.m_pAnimControllerData[(int)eAnim.ANIM_RIPPLE_PLAY], (int)fTimeElapsed, false);

                // Only the play ripple's completion ends play state; the character's own animation
                // is not checked.
                if (this.m_pAnimControllerData[(int)eAnim.ANIM_RIPPLE_PLAY].DoneAnimation())
                {
                    // go to the next level - first check for saved game data before going straight into a new game
                    FileIO file = FileIO.createInstance("escape_game.dat");
                    // A null from FileIO.createInstance is treated as no save file, which leads to
                    // first-time mode and the how-to view.
                    if (file == null)
                    {
                        // no data file - push level select (first time view)
                        EscapeGameManager.getInstance().setGameMode(EscapeGameManager.eGameMode.GAME_MODE_FIRST_TIME);
                        ViewManager.getInstance().pushView(EscapeGameManager.getInstance().GetHudView(EscapeGameManager.eView.VIEW_HOWTO), false);
                    }
                    else
                    {
                        // try loading the saved game
                        if (EscapeGameManager.getInstance().loadGame() == false)
                        {
                            ViewManager.getInstance().pushView(EscapeGameManager.getInstance().GetHudView(EscapeGameManager.eView.VIEW_SELECT_MODE), false);
                        }
                        else
                        {
                            // valid game at game mode selection
                            ViewManager.getInstance().pushView(EscapeGameManager.getInstance().GetHudView(EscapeGameManager.eView.VIEW_PREV_DATA), false);
                        }

                        // Closed after either outcome of the load check.
                        FileIO.close(file);
                    }

                    // Exit state keeps both branches above from running again, so the next view is
                    // pushed only once.
                    this.m_eState = eMenuState.STATE_EXIT;
                }
            }

            // The base update runs after the menu's own animation and view changes.
            base.Update(fTimeElapsed);
        }

        public override void ClearObjects()
        {
            base.ClearObjects();

            // Dropping the text references and clearing m_bLoaded make the next LoadData look them
            // up again and reapply the full-version layout.
            this.m_pTxtPlay = null;
            this.m_pTxtHowTo = null;
            this.m_pTxtOptions = null;

            this.m_bLoaded = false;
        }

        public override void LoadData(FileIO pFile)
        {
            // only load data once
            if (this.m_bLoaded)
                return;

            base.LoadData(pFile);

            // The three texts are cached because the full-version layout shift, both here and in
            // onPurchaseFullVersion, moves them.
            m_pTxtPlay = getTextByName(elvevioHash.hashValue("m_txtPlay"));
            m_pTxtPlay.setText(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_PLAY));

            m_pTxtOptions = getTextByName(elvevioHash.hashValue("m_txtOptions"));
            m_pTxtOptions.setText(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_HELP_OPTIONS));

            m_pTxtHowTo = getTextByName(elvevioHash.hashValue("m_txtHowTo"));
            m_pTxtHowTo.setText(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_HOWTO_PLAY));

            itrUIObjectText p = getTextByName(elvevioHash.hashValue("m_txtPurchase"));
            p.setText(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_UNLOCK_FULL));
            itrUIObjectButton b = getButtonByName(elvevioHash.hashValue("m_btPurchase"));

            // Full version: hide the purchase controls and shift play, options and how-to left by
            // 20, 45 and 20 units, with their texts moving by 20, 45 and 30. For example, a play
            // button at X 200 moves to 180.
            if (!MainApp.getInstance.IsTrialMode())
            {
                // got the FULL version - update screen
                b.setHidden(true);
                b.setEnable(false);
                p.setHidden(true);

                b = getButtonByName(elvevioHash.hashValue("play"));
                b.setPosition(new Vector2(b.getPosition().X - 20.0f, b.getPosition().Y));

                b = getButtonByName(elvevioHash.hashValue("options"));
                b.setPosition(new Vector2(b.getPosition().X - 45.0f, b.getPosition().Y));

                b = getButtonByName(elvevioHash.hashValue("howToPlay"));
                b.setPosition(new Vector2(b.getPosition().X - 20.0f, b.getPosition().Y));

                // adjust text
                m_pTxtPlay.setCenter(m_pTxtPlay.getPosition().X - 20.0f, m_pTxtPlay.getPosition().Y);
                m_pTxtOptions.setCenter(m_pTxtOptions.getPosition().X - 45.0f, m_pTxtOptions.getPosition().Y);
                m_pTxtHowTo.setCenter(m_pTxtHowTo.getPosition().X - 30.0f, m_pTxtHowTo.getPosition().Y);

                // Full-version ripples sit at Y 410, 490 and 570, which are steps of 80, and the
                // fourth moves to (500, 700). The character is put back on ripple 0.
                this.m_vecRipple[0] = new Vector2(-50.0f, 410.0f);
                this.m_vecRipple[1] = new Vector2(-50.0f, 490.0f);
                this.m_vecRipple[2] = new Vector2(-50.0f, 570.0f);
                this.m_vecRipple[3] = new Vector2(500.0f, 700.0f);
                this.m_vNorm = new Vector2(-50.0f, 410.0f);
            }

            this.m_bLoaded = true;
        }

        public override void initImages()
        {
            base.initImages();

            // Only X is reset, so the Y chosen by LoadData or onPurchaseFullVersion stays.
            this.m_vNorm.X = -50.0f;

            // Every animation restarts at frame 0 and the state returns to menu, which undoes a
            // finished play sequence.
            this.m_pAnimControllerData[(int)eAnim.ANIM_NORM].SetActiveAnimation(AnimationConstants.ANI_ANIMID(4));
            this.m_pAnimControllerData[(int)eAnim.ANIM_NORM].setFrame(0);

            this.m_pAnimControllerData[(int)eAnim.ANIM_RIPPLE].SetActiveAnimation(AnimationConstants.ANI_ANIMID(1024));
            this.m_pAnimControllerData[(int)eAnim.ANIM_RIPPLE].setFrame(0);

            this.m_pAnimControllerData[(int)eAnim.ANIM_RIPPLE_PLAY].SetActiveAnimation(AnimationConstants.ANI_ANIMID(1024));
            this.m_pAnimControllerData[(int)eAnim.ANIM_RIPPLE_PLAY].setFrame(0);

            this.m_eState = eMenuState.STATE_MENU;
        }

        public override void releaseImages()
        {
            base.releaseImages();
        }

        public override void close()
        {
            base.close();
        }

        public override void resume()
        {
            base.resume();

            // Repeats the reset done in initImages, so resuming the view also starts again from
            // menu state with the character back at X -50.
            this.m_vNorm.X = -50.0f;

            this.m_pAnimControllerData[(int)eAnim.ANIM_NORM].SetActiveAnimation(AnimationConstants.ANI_ANIMID(4));
            this.m_pAnimControllerData[(int)eAnim.ANIM_NORM].setFrame(0);

            this.m_pAnimControllerData[(int)eAnim.ANIM_RIPPLE].SetActiveAnimation(AnimationConstants.ANI_ANIMID(1024));
            this.m_pAnimControllerData[(int)eAnim.ANIM_RIPPLE].setFrame(0);

            this.m_pAnimControllerData[(int)eAnim.ANIM_RIPPLE_PLAY].SetActiveAnimation(AnimationConstants.ANI_ANIMID(1024));
            this.m_pAnimControllerData[(int)eAnim.ANIM_RIPPLE_PLAY].setFrame(0);

            this.m_eState = eMenuState.STATE_MENU;
        }

        public override void onDeviceButtonBack()
        {
            // The device back button exits the application from the main menu.
            MainApp.getInstance.Exit();
        }

        public void onPurchaseFullVersion()
        {
            // Applies the same full-version layout as LoadData. It relies on LoadData having
            // cached the three texts, and it does nothing if the purchase button is not found.
            itrUIObjectButton b = getButtonByName(elvevioHash.hashValue("m_btPurchase"));
            itrUIObjectText p = getTextByName(elvevioHash.hashValue("m_txtPurchase"));
            if (b != null)
            {
                // got the FULL version - update screen
                b.setEnable(false);
                b.setHidden(true);
                p.setHidden(true);

                b = getButtonByName(elvevioHash.hashValue("play"));
                b.setPosition(new Vector2(b.getPosition().X - 20.0f, b.getPosition().Y));

                b = getButtonByName(elvevioHash.hashValue("options"));
                b.setPosition(new Vector2(b.getPosition().X - 45.0f, b.getPosition().Y));

                b = getButtonByName(elvevioHash.hashValue("howToPlay"));
                b.setPosition(new Vector2(b.getPosition().X - 20.0f, b.getPosition().Y));

                // adjust text
                m_pTxtPlay.setCenter(m_pTxtPlay.getPosition().X - 20.0f, m_pTxtPlay.getPosition().Y);
                m_pTxtOptions.setCenter(m_pTxtOptions.getPosition().X - 45.0f, m_pTxtOptions.getPosition().Y);
                m_pTxtHowTo.setCenter(m_pTxtHowTo.getPosition().X - 30.0f, m_pTxtHowTo.getPosition().Y);

                this.m_vecRipple[0] = new Vector2(-50.0f, 410.0f);
                this.m_vecRipple[1] = new Vector2(-50.0f, 490.0f);
                this.m_vecRipple[2] = new Vector2(-50.0f, 570.0f);
                this.m_vecRipple[3] = new Vector2(500.0f, 700.0f);
                this.m_vNorm = new Vector2(-50.0f, 410.0f);
            }
        }
    }
}
