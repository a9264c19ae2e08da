/*
 * Builds and drives the game's HUD layer: a loading view and a splash image made once by
 * createInstance, a dimmed black backdrop made by Setup, and a pause button found by name in the
 * HUD file. GameManager.LoadHudView calls ClearObjects, PushCommonElementsBack, LoadData and
 * PushCommonElementsFront in that order, so each load fetches the pause button again and pushes
 * the backdrop again. Render draws every pushed element with the HUD effect and adds the loading
 * view only in the normal app state. ShouldHandleInput returns false, so every touch handler
 * passes input straight to the view manager's current view instead of this HUD's own elements.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Escape
{
    /// <summary>
    /// Super class for HUD Views.
    /// </summary>
    public class EscapeHudView : itrHudView
    {
        #region Members

        /// <summary>
        /// Set from the HUD file in LoadData and nulled by ClearObjects; exposed through
        /// PauseButton.
        /// </summary>
        itrUIObjectButton m_pPauseButton;
        itrUIObjectButton m_pBtnRetry;

        /// <summary>
        /// Made by createInstance, filled by setSplashImage and set to null by clearSplashImage;
        /// both helpers dereference it, so neither can be used again after clearSplashImage.
        /// </summary>
        itrUIObjectImage m_pSplashImage;

        /// <summary>
        /// Built once in createInstance from sprite set 1536's texture and drawn by Render only
        /// while the app is in its normal state.
        /// </summary>
        itrLoadingView pLoadingView;

        /// <summary>
        /// Full-screen black image at 0.7 alpha, hidden until toggleBlackBg(false) is called; it
        /// stays null until Setup runs, which is why toggleBlackBg checks it.
        /// </summary>
        itrUIObjectImage pBlackBg;

        /// <summary>
        /// Mirrors EscapeGameManager's paused flag, kept in step once per frame by Update.
        /// </summary>
        bool m_bPaused = false;

        #endregion

        #region Properities

        public itrLoadingView LoadingView
        {
            get { return pLoadingView; }
        }

        public itrUIObjectButton PauseButton
        {
            get { return m_pPauseButton; }
        }

        #endregion

        /// <summary>
        /// Protected so that instances come from createInstance, which also builds the loading view
        /// and splash image that Render and the splash helpers depend on.
        /// </summary>
        protected EscapeHudView()
        {
            // do not use this constructor
        }

        /// <summary>
        /// Runs at garbage collection: it drops the pause button through ClearObjects, then the
        /// backdrop and loading view references.
        /// </summary>
        ~EscapeHudView()
        {
            ClearObjects();

            pBlackBg = null;

            pLoadingView = null;
        }

        public static EscapeHudView createInstance()
        {
            EscapeHudView pNew = new EscapeHudView();
            if (pNew == null)
            {
                return null;
            }

            byte spriteData = 0;
            uint fileName = 0;
            bool shouldCompress = false;

            // The same set id feeds the file name, the compression flag and the texture load, so
            // all three refer to one sprite set.
            spriteData = SpriteConstants.SP_SETID(1536);
            fileName = EngineManager.Instance.GetSpriteLibrary().getFileName(spriteData);
            shouldCompress = EngineManager.Instance.GetSpriteLibrary().getCompressed(spriteData);

            EngineManager.Instance.GetSpriteLibrary().loadTexture((SpriteConstants.SP_SETID(1536)));
            // The size vector takes screen height as X and width as Y, the reverse order of the
            // center vector; the splash image below and the backdrop in Setup use the same pair.
            pNew.pLoadingView = itrLoadingView.createInstance(fileName,
                                                shouldCompress,
                                                spriteData,
                                                0,
                                                new Vector2(MainApp.getInstance.getActualScreenHeight(), MainApp.getInstance.getActualScreenWidth()),
                                                new Vector2(MainApp.getInstance.getActualScreenWidthHalf(), MainApp.getInstance.getActualScreenHeightHalf()));


            pNew.m_pSplashImage = itrUIObjectImage.createInstance(new Vector2(MainApp.getInstance.getActualScreenHeight(), MainApp.getInstance.getActualScreenWidth()), new Vector2(MainApp.getInstance.getActualScreenWidthHalf(), MainApp.getInstance.getActualScreenHeightHalf()), pNew);
            pNew.m_pSplashImage.setRotation(-90.0f);      

            return pNew;
        }

        /// <summary>
        /// Called every frame.
        /// </summary>
        public override void Update(float fTimeElapsed)
        {
            base.Update(fTimeElapsed);

            EscapeGameManager pGM = EscapeGameManager.getInstance();
            // m_bPaused is only written when it differs from the game manager's state, so repeated
            // frames in one state change nothing.
            if (pGM.getPaused())
            {
                if (!m_bPaused)
                {
                    m_bPaused = true;
                }
            }
            else
            {
                if (m_bPaused)
                {
                    m_bPaused = false;
                }
            }

        }

        public void Pause()
        {
        }

        /// <summary>
        /// Not really used.
        /// </summary>
        public override void Reset()
        {
        }
        
        /// <summary>
        /// Called after loading the Hud from file.
        /// </summary>
        public void Setup()
        {
            // Must run after createInstance. PushCommonElementsFront pushes pBlackBg again on each
            // HUD load, so the backdrop stays in the render list after reloads.
            pBlackBg = itrUIObjectImage.createInstance(new Vector2(MainApp.getInstance.getActualScreenHeight(), MainApp.getInstance.getActualScreenWidth()), new Vector2(MainApp.getInstance.getActualScreenWidthHalf(), MainApp.getInstance.getActualScreenHeightHalf()), this);
            pBlackBg.setRotation(90.0f);
            pBlackBg.setAlpha(0.7f);
            pBlackBg.setColor(0f, 0f, 0f);
            pBlackBg.setHidden(true);
            PushViewRender(pBlackBg);
        }

        /// <summary>
        /// Called every frame.
        /// </summary>
        public override void Render()
        {
            // Draws elements in push order with the shared HUD effect. base.Render is not called,
            // so apart from the loading view this loop is the whole HUD draw.
            int iElemSize = m_listOfElementsRender.Count;
            for (int iElem = 0; iElem < iElemSize; iElem++)
            {
                m_listOfElementsRender[iElem].Render(MainApp.getInstance.getHudEffect);
            }

            // The loading view is drawn after, and so above, every HUD element.
            if (MainApp.getInstance.getMainAppState() == MainApp.eMainAppState.MAINAPP_STATE_NORMAL)
            {
                pLoadingView.Render();
            }
        }        

        /// <summary>
        /// Called every time the sim loop starts.
        /// </summary>
        public override void ResetInput() 
        {
            base.ResetInput();
        }
        #region HUD FILE PARSING
        /// <summary>
        /// Converting data from the file to the views elements.
        /// </summary>
        public override void LoadData(FileIO pFile)
        {
            base.LoadData(pFile);

            // base.LoadData parses the file first, so the named button exists before the lookup,
            // which takes a hash of the name rather than the text.
            m_pPauseButton = getButtonByName(ELVEVIO.elvevioHash.hashValue("Pause"));
        }

        public override void ClearObjects()
        {
            // Only the pause button reference is dropped; the backdrop and loading view survive a
            // reload.
            m_pPauseButton = null;
        }

        #endregion

        #region INPUT
        /// <summary>
        /// Always render these elements.
        /// </summary>
        public override void PushCommonElementsFront()
        {
            // LoadHudView calls this after a successful load and also when the config file is
            // absent, but not when opening or buffering the file fails.
            PushViewRender(pBlackBg);
        }
        public override void PushCommonElementsBack()
        {
        }

        /// <summary>
        /// Depends on whether the Hud is blocking input from the view below.
        /// </summary>
        public override bool ShouldHandleInput()
        {
            // Always false, so each HandleInput method below forwards to the current view and
            // never reaches the base button handling.
            return false;
        }
       
        /// <summary>
        /// Send the input along to every button.
        /// </summary> 
        public override void HandleInputBegan(Microsoft.Xna.Framework.Input.Touch.TouchCollection touches, ref bool bValid)
        {
            // bValid is passed by ref so the current view can report back to this caller whether
            // the touch was taken.
            if (!ShouldHandleInput())
            {
                ViewManager.getInstance().getCurrentView().HandleInputBegan(touches, ref bValid);
            }
            else
            {
                base.HandleInputBegan(touches, ref bValid);
            }
        }

        /// <summary>
        /// Send the input along to every button.
        /// </summary> 
        public override void HandleInputMove(Microsoft.Xna.Framework.Input.Touch.TouchCollection touches)
        {
            if (!ShouldHandleInput())
            {
                ViewManager.getInstance().getCurrentView().HandleInputMove(touches);
            }
            else
            {
                base.HandleInputMove(touches);
            }
        }

        /// <summary>
        /// Send the input along to every button.
        /// </summary> 
        public override void HandleInputEnd(Microsoft.Xna.Framework.Input.Touch.TouchCollection touches)
        {
            if (!ShouldHandleInput())
            {
                ViewManager.getInstance().getCurrentView().HandleInputEnd(touches);
            }
            else
            {
                base.HandleInputEnd(touches);
            }
        }

        /// <summary>
        /// Send the input along to every button.
        /// </summary> 
        public override void HandleInputPersist(Microsoft.Xna.Framework.Input.Touch.TouchCollection touches, ref bool bValid)
        {
           
            if (!ShouldHandleInput())
            {
                ViewManager.getInstance().getCurrentView().HandleInputPersist(touches, ref bValid);
            }
            else
            {
                base.HandleInputPersist(touches, ref bValid);
            } 
        }
        
        #endregion

        #region HELPERS

        public void setupForInGame()
        {
            
        }

        public void setupForMenu()
        {
         
        }

        public void toggleGameButtons(bool bEnabled)
        {
            
        }

        public void toggleBlackBg(bool bHidden)
        {
            // Passing true hides the backdrop; calls made before Setup do nothing.
            if (pBlackBg != null)
            {
                pBlackBg.setHidden(bHidden);
            }
        }

        public void setSplashImage(Texture2D pImage)
        {
            // Wraps the texture and pushes the splash for drawing; each call pushes it again.
            m_pSplashImage.setImage((itlTexture.createInstance(pImage)), 255, 255);
            
            PushViewRender(m_pSplashImage);
        }

        public void clearSplashImage()
        {
            // Removes the splash from the view, clears its image, then drops the reference, so
            // setSplashImage cannot be used on this instance afterwards.
            RemoveSubview(m_pSplashImage);
            m_pSplashImage.setImage(null, 255, 255);

            m_pSplashImage = null;
        }

        #endregion
    }
}
