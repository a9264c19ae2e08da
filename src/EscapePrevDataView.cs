/*
 * Screen offering to resume a saved game or start a new one. createInstance registers the two
 * static button handlers under hashed names and marks the view opaque. LoadData then titles the
 * buttons and fills the prompt texts from the string table, once per load. Each handler closes the
 * view, plays the jump sound, pushes the next HUD view and sets the game state; starting a new
 * game also writes a single zero byte to the save file.
 */
using System;
using Escape;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace Escape
{
    public class EscapePrevDataView : itrBaseView
    {
        /// <summary>
        /// Stops LoadData from running twice; ClearObjects resets it so a later LoadData fills the
        /// texts again.
        /// </summary>
        bool m_bLoaded;
        public bool IsLoaded { get { return m_bLoaded; } }

        // Create instance of itrBaseView classes.
        private EscapePrevDataView()
        {
        }
        /// <summary>
        /// The finalizer clears the objects, which also resets the loaded flag.
        /// </summary>
        ~EscapePrevDataView()
        {
            ClearObjects();
        }
        public static EscapePrevDataView createInstance()
        {
            EscapePrevDataView pView = new EscapePrevDataView();
            if (pView == null)
            {
                return null;
            }
            // Handlers are keyed by the hash of their name string, the same hashing LoadData uses
            // to look up controls.
            pView.setFunction(new FUNC_PTR(resumePressed), ELVEVIO.elvevioHash.hashValue("resumeSavedGame"));
            pView.setFunction(new FUNC_PTR(newGamePressed), ELVEVIO.elvevioHash.hashValue("newGame"));

            pView.m_bOpaque = true;

             return pView;
        }


        /// <summary>
        /// sender must be a button whose parent is an itrBaseView, or the casts throw
        /// InvalidCastException. The game view is pushed and the state set to waiting.
        /// </summary>
        public static void resumePressed(object sender)
        {
            ((itrBaseView)((itrUIObjectButton)sender).getParent()).close();

            EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_JUMP);

            ViewManager.getInstance().pushView(EscapeGameManager.getInstance().GetHudView(EscapeGameManager.eView.VIEW_GAME), false);

            EscapeGameManager.getInstance().setGameState(EscapeGameManager.eGameState.GAME_STATE_WAITING);
        }

        /// <summary>
        /// Same flow as resumePressed, but it goes to the mode-selection view in menu state and
        /// then writes a zero byte to escape_game.dat in local settings.
        /// </summary>
        public static void newGamePressed(object sender)
        {
            ((itrBaseView)((itrUIObjectButton)sender).getParent()).close();

            EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_JUMP);

            ViewManager.getInstance().pushView(EscapeGameManager.getInstance().GetHudView(EscapeGameManager.eView.VIEW_SELECT_MODE), false);

            EscapeGameManager.getInstance().setGameState(EscapeGameManager.eGameState.GAME_STATE_MENU);

            // Reset saved game file.
            FileIO pFile = FileIO.createInstance((UInt32)FileIO.eFileLocation.FILE_LOCAL_SETTINGS, "escape_game.dat");
            // When createInstance returns null the write is skipped; the view change above has
            // already happened.
            if (pFile != null)
            {
                pFile.writeByte(0);
                FileIO.close(pFile);
            }
        }

        public override void LoadData(FileIO pFile)
        {
            if (m_bLoaded)
            {
                return;
            }

            // Runs before the lookups below, which find controls by the hash of their names.
            base.LoadData(pFile);

            itrUIObjectButton pObj = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btResume"));
            pObj.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_RESUME));

            pObj = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btNewGame"));
            pObj.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_NEW_GAME));

            itrUIObjectText pObjText = getTextByName(ELVEVIO.elvevioHash.hashValue("m_txtPrevLevel"));
            pObjText.setText(EngineManager.Instance.GetString(TextConstants.TEXT_PREV_SAVE_FOUND));

            pObjText = getTextByName(ELVEVIO.elvevioHash.hashValue("m_txtResume"));
            pObjText.setText(EngineManager.Instance.GetString(TextConstants.TEXT_PREV_WANT_TO_RESUME));

            m_bLoaded = true;
        }

        public override void ClearObjects()
        {
            base.ClearObjects();

            m_bLoaded = false;
        }
        public override void Update(float fTimeElapsed)
        {
            base.Update(fTimeElapsed);
        }
    }
}
