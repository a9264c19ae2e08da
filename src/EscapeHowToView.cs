using System;
using ELVEVIO;

namespace Escape
{
    public class EscapeHowToView : itrBaseView
    {
        private bool m_bLoaded;

        public bool IsLoaded
        {
            get { return m_bLoaded; }
        }

        /// <summary>
        /// Handler for the back button; the sender must be a button whose parent is this view.
        /// </summary>
        public static void backPressed(Object sender)
        {
            // play a sound
            EscapeGameManager.getInstance().soundMenuBack();

            EscapeHowToView view = (EscapeHowToView)((itrUIObjectButton)sender).getParent();
            view.close();

            // Reached from the menu, only a first run moves on to the intro; from the game it
            // reopens the game HUD.
            if (EscapeGameManager.getInstance().getGameState() == EscapeGameManager.eGameState.GAME_STATE_MENU)
            {
                // was this the flash view?
                if (EscapeGameManager.getInstance().getGameMode() == EscapeGameManager.eGameMode.GAME_MODE_FIRST_TIME)
                {
                    // change game mode state
                    EscapeGameManager.getInstance().setGameMode(EscapeGameManager.eGameMode.GAME_MODE_INTRO);

                    // make sure we're not on a level
                    EscapeGameManager.getInstance().setLevelNum(-1);

                    // start a new game
                    EscapeGameManager.getInstance().setGameState(EscapeGameManager.eGameState.GAME_STATE_NEW_GAME);

                    // Writing this one byte records that the first run is finished.
                    FileIO file = FileIO.createInstance(1, "escape_game.dat");
                    if (file != null)
                    {
                        // may shift to a nonzero value for additional trial runs or post release players
                        file.writeByte(0);
                        FileIO.close(file);
                    }
                }
            }
            else
            {
                // return to the game state
                ViewManager.getInstance().pushView(EscapeGameManager.getInstance().GetHudView(EscapeGameManager.eView.VIEW_GAME), false);
            }
        }


        private EscapeHowToView()
        {

        }

        /// <summary>
        /// The finalizer also clears objects, which resets the loaded flag.
        /// </summary>
        ~EscapeHowToView()
        {
            ClearObjects();
        }

        public static EscapeHowToView createInstance()
        {
            // create memory for our instance
            EscapeHowToView view = new EscapeHowToView();
            if (view == null)
            {
                // error creating memory for our view
                return null;
            }

            // create the button delegates
            view.setFunction(backPressed, elvevioHash.hashValue("howToBack"));

            // Opaque, so nothing behind this view needs drawing.
            view.m_bOpaque = true;

            return view;
        }

        /// <summary>
        /// LoadData runs only once until ClearObjects resets the flag.
        /// </summary>
        public override void LoadData(FileIO pFile)
        {
            // don't bother loading twice
            if (m_bLoaded)
                return;

            base.LoadData(pFile);

            m_bLoaded = true;
        }

        public override void ClearObjects()
        {
            base.ClearObjects();

            m_bLoaded = false;
        }

        // update the 3d scene
        public override void Update(float fTimeElapsed)
        {
            base.Update(fTimeElapsed);
        }

        /// <summary>
        /// The device back key goes through the same handler, using the "howToMain" button as
        /// sender.
        /// </summary>
        public override void onDeviceButtonBack()
        {
            // simulate the back button being pressed
            backPressed(getButtonByName(elvevioHash.hashValue("howToMain")));
        }
    }
}
