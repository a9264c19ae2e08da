/*
 * Runs the options screen, which shows a sound on/off toggle and a credits text. createInstance
 * registers the back and sound callbacks under hashed names and loads the layout named by the
 * options-menu UI config. LoadData then finds the back button and the two text objects by hashed
 * name, and m_bLoaded makes that happen once until ClearObjects resets it. Each initImages
 * refreshes both texts from the current sound option and the about file. Sound changes are saved
 * at once, and leaving the screen also saves the game options.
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
    public class OptionsView:itrBaseView {
        private enum eText {
            TXT_SOUND,
            TXT_CREDITS,
            TXT_COUNT,
        };

        private itrUIObjectText[] m_pTxt = new itrUIObjectText[(int)eText.TXT_COUNT];

        /// <summary>
        /// Finds the options view through the game manager rather than the sender. It toggles the
        /// sound, then saves right away so the choice persists even if the screen is not left
        /// through Back.
        /// </summary>
        public static void soundPressed(Object sender) {
            EscapeGameManager.getInstance().soundMenuForward();
            ((OptionsView)EscapeGameManager.getInstance().GetHudView(EscapeGameManager.eView.VIEW_OPTIONS)).soundToggle();
            EngineManager.Instance.GetAudioManager().saveSoundOptions();
        }

        /// <summary>
        /// The sender must be a button whose parent is this OptionsView. Both game and sound
        /// options are saved before close returns to the previous view.
        /// </summary>
        public static void backPressed(Object sender) {
            itrUIObjectButton pButton = (itrUIObjectButton)sender;
            OptionsView pView = (OptionsView)pButton.getParent();

            EscapeGameManager.getInstance().soundMenuBack();

            EscapeGameManager.getInstance().saveGameOptions();

            EngineManager.Instance.GetAudioManager().saveSoundOptions();
            pView.close();
        }

        /// <summary>
        /// Text slots are cleared before LoadHudView so that only LoadData fills them. If the
        /// options-menu index is out of range, getUiConfigFilename passes 0 as the file name.
        /// </summary>
        public static new OptionsView createInstance() {
            OptionsView pView = new OptionsView();
            if (pView == null) {
                return null;
            }

            pView.setFunction(backPressed, elvevioHash.hashValue("exitOptions"));
            pView.setFunction(soundPressed, elvevioHash.hashValue("changeSound"));
            pView.m_bOpaque = true;

            for (int i = 0; i < (int)eText.TXT_COUNT; ++i) {
                pView.m_pTxt[i] = null;
            }
            EscapeGameManager.getInstance().LoadHudView(pView, EngineManager.Instance.getUiConfigFilename(UIConstants.UICONFIG_OPTIONSMENU));
            return pView;

        }

        public override void Render() {
            base.Render();
        }

        public override void HandleInputBegan(TouchCollection touches, ref bool bValid) {
            base.HandleInputBegan(touches, ref bValid);
        }

        public override void HandleInputMove(TouchCollection touches) {
            base.HandleInputMove(touches);
        }

        public override void HandleInputEnd(TouchCollection touches) {
            base.HandleInputEnd(touches);
        }

        public override void HandleInputPersist(TouchCollection touches, ref bool bValid) {
            base.HandleInputPersist(touches, ref bValid);
        }

        /// <summary>
        /// Clearing m_bLoaded lets the next LoadData repeat the name lookups for the new objects.
        /// </summary>
        public override void ClearObjects() {
            base.ClearObjects();
            m_pTxt[(int)eText.TXT_SOUND] = null;
            m_pTxt[(int)eText.TXT_CREDITS] = null;
            m_bLoaded = false;
        }

        private bool m_bLoaded = false;
        public bool IsLoaded { get { return m_bLoaded; } }
        /// <summary>
        /// The early return keeps a second call from loading the view data again. The name lookups
        /// follow base.LoadData, after which the view's objects are expected to exist.
        /// </summary>
        public override void LoadData(FileIO pFile) {
            if (IsLoaded) {
                return;
            }
            base.LoadData(pFile);

            itrUIObjectButton pButton = getButtonByName(elvevioHash.hashValue("m_btBack"));
            pButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_BACK));
            m_pTxt[(int)eText.TXT_SOUND] = getTextByName(elvevioHash.hashValue("soundText"));
            m_pTxt[(int)eText.TXT_CREDITS] = getTextByName(elvevioHash.hashValue("aboutText"));

            m_bLoaded = true;
        }


        public override void initImages() {
            base.initImages();
            // Refreshing here means the labels match the sound option each time the view's images
            // are set up.
            updateScreen();
        }

        public override void releaseImages() {
            base.releaseImages();
        }

        public override void close() {
            base.close();
        }

        /// <summary>
        /// Passes the back button as sender so that backPressed can reach this view through the
        /// button's parent.
        /// </summary>
        public override void onDeviceButtonBack() {
            OptionsView.backPressed(getButtonByName(elvevioHash.hashValue("m_btBack")));
        }

        /// <summary>
        /// AUDIO_NONE and AUDIO_MUSIC_IPOD both read as off. Any other option leaves the sound text
        /// as it was.
        /// </summary>
        private void updateScreen() {
            switch (EngineManager.Instance.GetAudioManager().getSoundOption()) {
                case itlAudioManager.eSoundOption.AUDIO_NONE:
                case itlAudioManager.eSoundOption.AUDIO_MUSIC_IPOD:
                    m_pTxt[(int)eText.TXT_SOUND].setText("Sound: Off");
                    break;
                case itlAudioManager.eSoundOption.AUDIO_MUSIC_GAME:
                    m_pTxt[(int)eText.TXT_SOUND].setText("Sound: On");
                    break;
                default:
                    break;
            }

            // With the language set to "de", the file tried first is "aboutde.txt", with
            // "about.txt" as the fallback; the "en" branch does not run.
            String currentLang = "de";

            string aboutString = null;

            if (currentLang == "en")
            {
                elvevioFileStream pFile = elvevioFileStream.createInstance("about.txt", elvevioFileStream.eAccessMode.MODE_READ);
                if (pFile != null)
                {


                    byte[] pBuffer = new byte[pFile.size()];
                    pFile.readBuffer(pBuffer, (uint)pFile.size());

                    // The whole file is decoded as UTF-8. If no file opens, aboutString stays null
                    // and null is passed to setText.
                    aboutString = System.Text.Encoding.UTF8.GetString(pBuffer, 0, pFile.size());

                    pFile.close();
                }
            }
            else
            {
                elvevioFileStream pFile = elvevioFileStream.createInstance("about" + currentLang + ".txt", elvevioFileStream.eAccessMode.MODE_READ);
                if (pFile != null)
                {


                    byte[] pBuffer = new byte[pFile.size()];
                    pFile.readBuffer(pBuffer, (uint)pFile.size());

                    aboutString = System.Text.Encoding.UTF8.GetString(pBuffer, 0, pFile.size());

                    pFile.close();
                }
                else
                {
                    pFile = elvevioFileStream.createInstance("about.txt", elvevioFileStream.eAccessMode.MODE_READ);
                    if (pFile != null)
                    {


                        byte[] pBuffer = new byte[pFile.size()];
                        pFile.readBuffer(pBuffer, (uint)pFile.size());

                        aboutString = System.Text.Encoding.UTF8.GetString(pBuffer, 0, pFile.size());

                        pFile.close();
                    }
                }
            }
            m_pTxt[(int)eText.TXT_CREDITS].setText(aboutString);
        }

        /// <summary>
        /// NONE or IPOD switches to game music and GAME switches to NONE, so toggling never returns
        /// to IPOD. Any other option is left unchanged, and so is the label.
        /// </summary>
        public void soundToggle() {
            switch (EngineManager.Instance.GetAudioManager().getSoundOption()) {
                case itlAudioManager.eSoundOption.AUDIO_NONE:
                case itlAudioManager.eSoundOption.AUDIO_MUSIC_IPOD:
                    m_pTxt[(int)eText.TXT_SOUND].setText("Sound: On");
					EngineManager.Instance.GetAudioManager().setSoundOption(itlAudioManager.eSoundOption.AUDIO_MUSIC_GAME);
                    break;
                case itlAudioManager.eSoundOption.AUDIO_MUSIC_GAME:
                    m_pTxt[(int)eText.TXT_SOUND].setText("Sound: Off");
                    EngineManager.Instance.GetAudioManager().setSoundOption(itlAudioManager.eSoundOption.AUDIO_NONE);
                    break;
                default:
                    break;
            }
        }
    }
}
