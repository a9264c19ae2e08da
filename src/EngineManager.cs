/*
 * Holds the game's shared services behind one static instance. createInstance builds it with a
 * target frame rate and publishes it through Instance. Setup creates the view manager, physics
 * view and sprite library, then hands off to the game manager. SetupLong loads fonts, animations,
 * text, UI config hashes, audio and physics from the pak named by g_szPakFile. Setup must run
 * before SetupLong, because fonts and animations read the sprite library and SetupLong ends by
 * calling the game manager that Setup stored. Update and Render pass straight to the game manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    public class EngineManager {
        private static EngineManager g_instance;
        public string g_szPakFile = "windowsphone";
        public bool g_bReloadCheckpoint = false;
        /// <summary>
        /// Both level hashes start from the same name, so the start level is the menu level until
        /// something assigns g_iStartLevelHash.
        /// </summary>
        public uint g_iMenuHash = elvevioHash.hashValue("menu.phys");
        public uint g_iStartLevelHash = elvevioHash.hashValue("menu.phys");
        /// <summary>
        /// Maps a hashed callback name to its callback; setFunction and getFunction are the only
        /// readers and writers shown.
        /// </summary>
        private Dictionary<uint, FUNC_PTR> m_pFunctionMap = new Dictionary<uint, FUNC_PTR>();
        /// <summary>
        /// Textures keyed by sprite-set id, filled through setImage and emptied by unloadImage or
        /// unloadImages.
        /// </summary>
        private Dictionary<byte, itlTexture> m_pImageMap;
        private int m_iFrameRate;
        private int m_iActualFrameRate;
        private elvevioSpriteLibrary m_pSpriteSets;
        private elvevioAnimationLibrary m_pAnimationLibrary;
        private List<Font> m_pFontLibrary;     
        private TextLibrary m_pTextLibrary;
        private itlPhysicsLibrary m_pPhysicsLibrary;
        private List<uint> m_pUiConfigLibrary;
        private itrHudView m_pHudView;
        private ViewManager m_pViewManager;
        private PhysicsView m_pPhysicsView;
        private itlAudioManager m_pAudioManager;
        private GameManager m_pGameManager;
        private itlRandomNumber m_RandomNumber;
        private EngineManager(int iTargetFramesPerSec) {
            m_iFrameRate = iTargetFramesPerSec;
        }

        /// <summary>
        /// A zero or negative frame rate yields null. Each successful call replaces the instance
        /// that Instance returns.
        /// </summary>
        public static EngineManager createInstance(int iTargetFramesPerSec) {
            if (0 >= iTargetFramesPerSec) {
                return null;
            }
            EngineManager pManager = new EngineManager(iTargetFramesPerSec);
            if (pManager == null) {
                return null;
            }
            pManager.m_RandomNumber = new itlRandomNumber();
            pManager.m_pFunctionMap = new Dictionary<uint, FUNC_PTR>();

            pManager.m_pImageMap = new Dictionary<byte, itlTexture>();
            g_instance = pManager;
            return pManager;
        }

        static public EngineManager Instance { get { return g_instance; } }

        /// <summary>
        /// Runs only once: a second call returns as soon as a game manager is already stored.
        /// </summary>
        public void Setup(GameManager pGameManager) {
            if (m_pGameManager != null) {
                return;
            }
            m_pGameManager = pGameManager;
            m_pViewManager = ViewManager.createInstance(MainApp.graphics.GraphicsDevice.Viewport.Bounds);
            m_pPhysicsView = PhysicsView.createInstance(MainApp.graphics.GraphicsDevice.Viewport.Bounds);
            m_pSpriteSets = elvevioSpriteLibrary.createInstance(pak.PAK_gamesprite_dat, g_szPakFile);
            m_pSpriteSets.loadTexture((int)SpriteConstants.eSPRITE.SPRITESET_TITLESCREEN_PHONE);
            // The physics view gets the target frame rate before ViewManager.Setup receives it, so
            // the view manager is handed an already configured physics view.
            m_pPhysicsView.setup(m_iFrameRate);
            m_pViewManager.Setup(m_pPhysicsView);
            m_pGameManager.Setup();
        }

        public void SetupLong() {
            // The font file starts with a one-byte count, so at most 255 fonts are read. A font
            // that fails to build is skipped, so the list can be shorter than the count. If the
            // stream cannot be opened, m_pFontLibrary stays null.
            elvevioInputStream pStream = elvevioInputStream.createInstance(pak.PAK_font_flb, g_szPakFile);
            if (pStream != null) {
                int count = pStream.readByte();
                m_pFontLibrary = new List<Font>(count);
                for (int i = 0; i < count; ++i) {
                    Font pFont = Font.createInstance(pStream, m_pSpriteSets);
                    if (pFont != null) {
                        m_pFontLibrary.Add(pFont);
                    }
                }
            }

            m_pAnimationLibrary = elvevioAnimationLibrary.createInstance(pak.PAK_gameanimation_dat, g_szPakFile, m_pSpriteSets);
            m_pTextLibrary = TextLibrary.createInstance(g_szPakFile);
            // The UI config file is a 4-byte count followed by that many hashed config file names.
            // If it cannot be opened, m_pUiConfigLibrary stays null.
            pStream = elvevioInputStream.createInstance(pak.PAK_gameui_dat, g_szPakFile);
            if (pStream != null) {
                int count = (int)pStream.readInt();
                m_pUiConfigLibrary = new List<uint>(count);
                for (int i = 0; i < count; ++i) {
                    m_pUiConfigLibrary.Add(pStream.readInt());
                }
                pStream = null;
            }
            m_pAudioManager =
                itlAudioManager.createInstance(pak.PAK_gameaudio_dat, g_szPakFile);

            m_pPhysicsLibrary = itlPhysicsLibrary.createInstance(pak.PAK_gamephysics_dat, g_szPakFile);

            m_pGameManager.SetupLong();
        }
        public void Update(float fElapsedTime) {
        	m_pGameManager.Update(fElapsedTime);
        }

        public void Render() {
            m_pGameManager.Render();
        }

        public elvevioAnimationLibrary GetAnimationLibrary() {
            return m_pAnimationLibrary;
        }

        public elvevioSpriteLibrary GetSpriteLibrary() {
            return m_pSpriteSets;
        }

        public List<Font> GetFontLibrary() {
            return m_pFontLibrary;
        }

        /// <summary>
        /// Adds the callback, or replaces the one already stored under the same hash.
        /// </summary>
        public void setFunction(FUNC_PTR pFunction, uint iFuncName) {
            if (m_pFunctionMap.ContainsKey(iFuncName)) {
                m_pFunctionMap[iFuncName] = pFunction;
            } else {
                m_pFunctionMap.Add(iFuncName, pFunction);
            }
        }

        /// <summary>
        /// Returns null for a hash that was never registered.
        /// </summary>
        public FUNC_PTR getFunction(uint iFuncName) {
            if (m_pFunctionMap.ContainsKey(iFuncName)) {
                return m_pFunctionMap[iFuncName];
            }
            return null;
        }

        public GameManager GetGameManager() {
            return m_pGameManager;
        }
        public bool GameManagerValid() {
            return !(m_pGameManager == null);
            
        }

        public itlAudioManager GetAudioManager() {
            return m_pAudioManager;
        }

        public itlPhysicsLibrary GetPhysicsLibrary() { return m_pPhysicsLibrary; }

        public itrHudView GetHud() { return m_pHudView; }
        public void SetHud(itrHudView pView) { m_pHudView = pView; }

        public void SetActualFrameRate(int iActualFrameRate) {
            m_iActualFrameRate = iActualFrameRate;
        }
        public int GetActualFrameRate() { return m_iActualFrameRate; }

        /// <summary>
        /// Reads from the text library that SetupLong creates, so this is only usable after
        /// SetupLong.
        /// </summary>
        public string GetString(int index) {
            return m_pTextLibrary.GetString(index);
        }
        public void setImage(itlTexture pImage, byte iSpriteSet) {
            if (m_pImageMap.ContainsKey(iSpriteSet)) {
                m_pImageMap[iSpriteSet] = pImage;
            } else {
                m_pImageMap.Add(iSpriteSet, pImage);
            }
        }

        public itlTexture getImage(byte iSpriteSet) {
            if (m_pImageMap.ContainsKey(iSpriteSet)) {
                return m_pImageMap[iSpriteSet];
            }
            return null;
        }

        /// <summary>
        /// The keys are copied to an array first, because removing entries while enumerating the
        /// dictionary's Keys would throw.
        /// </summary>
        public void unloadImages() {
            byte[] keys = m_pImageMap.Keys.ToArray();
            for (int i = 0, max = keys.Length; i < max;
                ++i) {
                byte key = keys[i];
                m_pImageMap[key] = null;
                m_pImageMap.Remove(key);
            }
            m_pImageMap.Clear();
        }

        /// <summary>
        /// Unknown ids are ignored, and any exception raised here is caught and discarded.
        /// </summary>
        public void unloadImage(byte iSpriteSet) {
            try {
                if (m_pImageMap.ContainsKey(iSpriteSet)) {
                    m_pImageMap[iSpriteSet] = null;
                    m_pImageMap.Remove(iSpriteSet);
                }
            } catch (Exception e) {

            }
        }

        public itlRandomNumber GetRandomNumber() {
            return m_RandomNumber;
        }
        public itlTexture imageNamed(string pFilename) {
            return itlTexture.createInstance(MainApp.getInstance.LoadImage(pFilename));
        }

        /// <summary>
        /// Loads a new texture from the pak file for the sprite set that SP_SETID takes from the
        /// id; it does not consult m_pImageMap.
        /// </summary>
        public itlTexture imageWithId(short iId) {
            byte iSetId = SpriteConstants.SP_SETID(iId);
            uint pFile = m_pSpriteSets.getFileName(iSetId);
            return itlTexture.createInstance(pFile, g_szPakFile, false);

        }

        /// <summary>
        /// An index outside the loaded list returns 0. For example, with three entries, index 3
        /// gives 0.
        /// </summary>
        public uint getUiConfigFilename(int iIndex) {
            if (iIndex < 0 || iIndex >= m_pUiConfigLibrary.Count) {
                return 0;
            }
            return m_pUiConfigLibrary[iIndex];
        }

        /// <summary>
        /// Linear search over the hashed config names loaded by SetupLong.
        /// </summary>
        public bool configFileExists(uint iConfigName) {
            for (int i = 0, max = m_pUiConfigLibrary.Count; i < max; ++i) {
                if (m_pUiConfigLibrary[i] == iConfigName) {
                    return true;
                }
            }
            return false;
        }
    }
}
