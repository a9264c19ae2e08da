/*
 * Shows the signed-in gamer's achievements in a table, with one picture per entry. When the view
 * is shown, initImages either reuses the stored list or clears it and starts an asynchronous
 * fetch. The fetch callback stores the list under a lock, and Update, on the game loop, turns it
 * into textures and reloads the table once this view is on top. Errors from the fetch become popup
 * flags that the next Update acts on. The count, collection and image getters expose the stored
 * list and its pictures by index.
 */
namespace Escape
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.GamerServices;
    using ELVEVIO;

    public class EscapeAchievementsView :
        itrBaseView
    {
        private bool m_bLoaded = false;
        private itrUIObjectText m_pTxtProgress;
        private itrUIObjectTableView m_pTableView;
        private AchievementCollection m_pAchievements;
        /// <summary>
        /// Update builds pictures only while this is STATE_READY.
        /// </summary>
        private eAchievementState m_eAchievementState = eAchievementState.STATE_NONE;
        /// <summary>
        /// The picture at index i belongs to the achievement at index i of m_pAchievements; the
        /// capacity is preset to the achievement count.
        /// </summary>
        private List<itlTexture> m_pAchievementImages;
        /// <summary>
        /// Guards the achievement list and the fetch state, which the callback sets off the game
        /// loop's thread; the images and the table are only touched on the game loop.
        /// </summary>
        private object achievementsLockObject = new object();
        /// <summary>
        /// The fetch code sets these two fields, possibly off the game loop, and the next Update
        /// consumes them once.
        /// </summary>
        public ePopupType m_eGenericPopupType = ePopupType.POPUP_NONE;
        public bool m_bShowGenericPopup = false;

        public bool IsLoaded
        {
            get
            {
                return this.m_bLoaded;
            }
        }

        /// <summary>
        /// Tracks the asynchronous fetch: set to waiting when BeginGetAchievements is issued, to
        /// ready when the callback stores the list, and back to none once its pictures are built.
        /// </summary>
        private enum eAchievementState
        {
            STATE_NONE,
            STATE_WAITING_FOR_LIST,
            STATE_READY
        };

        // any handlers here
        #region Handlers
        public static void backPressed(object sender)
        {
            // The sender is the back button, and its parent is this view.
            itrUIObjectButton b = (itrUIObjectButton)sender;
            EscapeAchievementsView view = (EscapeAchievementsView)b.getParent();
            EscapeGameManager.getInstance().soundMenuBack();

            view.close();
        }
        #endregion

        public static EscapeAchievementsView createInstance()
        {
            EscapeAchievementsView achievementsView = new EscapeAchievementsView();
            if (achievementsView == null)
            {
                return null;
            }

            // Registers backPressed under the hash of "backPressed"; onDeviceButtonBack reaches
            // the same handler directly.
            achievementsView.setFunction(new FUNC_PTR(EscapeAchievementsView.backPressed), elvevioHash.hashValue("backPressed"));
               
            achievementsView.m_pAchievementImages = new List<itlTexture>((int)AchievementManager.eAchievement.ACHV_COUNT);
            achievementsView.m_bOpaque = true;

            return achievementsView;
        }

        public override void Render()
        {
            base.Render();
        }

        public override void Update(float fTimeElapsed)
        {
            base.Update(fTimeElapsed);

            // The list the callback stored is shown here, on the game loop. Pictures are only
            // built while this view is on top; otherwise initImages builds them when the view is
            // shown again.
            lock (this.achievementsLockObject)
            {
                if (this.m_eAchievementState == eAchievementState.STATE_READY && ViewManager.getInstance().isCurrentView(this))
                {
                    this.buildAchievementImages();
                    this.updateScreen();
                }
            }

            // The flag is cleared first, so each request raises a single popup. An unknown error
            // goes to the game manager's handler and returns before any generic popup is pushed.
            if (this.m_bShowGenericPopup)
            {
                this.m_bShowGenericPopup = false;

                if (this.m_eGenericPopupType == ePopupType.POPUP_UNKNOWN_ERROR)
                {
                    EscapeGameManager.getInstance().onUnknownError(22);
                    return;
                }
                
                GenericPopupView GpView = EscapeGameManager.getInstance().GetGenericPopupView();
                GpView.setPopupType(this.m_eGenericPopupType);

                ViewManager.getInstance().pushView(GpView, true);
            }
        }

        public override void ClearObjects()
        {
            base.ClearObjects();

            // Drops the texture references and empties the list, so a later buildAchievementImages
            // starts again from index 0.
            for (int i = 0; i < this.m_pAchievementImages.Count; i++)
                this.m_pAchievementImages[i] = null;
            this.m_pAchievementImages.Clear();

            // Clearing m_bLoaded lets the next LoadData rebuild the controls and the table.
            this.m_pTableView = null;

            this.m_bLoaded = false;
        }

        public override void LoadData(FileIO pFile)
        {
            // only load data once
            if (this.m_bLoaded)
                return;

            base.LoadData(pFile);

            itrUIObjectButton button = getButtonByName(elvevioHash.hashValue("m_btBack"));
            button.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_BACK));

            itrUIObjectText text = getTextByName(elvevioHash.hashValue("m_txtTitle"));
            text.setText(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_ACHIEVEMENTS).ToUpper());

            itrUIObjectImage imageBorder = getImageByName(elvevioHash.hashValue("m_imgBorder"));
            // The table is 20 units smaller than the border in each dimension and is placed at the
            // border's position; for a 400 by 600 border it is 380 by 580.
            this.m_pTableView = dcAchievementsTableView.createInstance(this, new Vector2(imageBorder.getDimensions().X - 20.0f, imageBorder.getDimensions().Y - 20.0f), imageBorder.getPosition());

            // Added to both the render list and the input list, so the table draws and takes input
            // along with this view.
            this.PushViewRender(this.m_pTableView);
            this.PushViewInput(this.m_pTableView);

            this.m_bLoaded = true;
        }

        public override void PushCommonElementsFront()
        {
        }

        public override void initImages()
        {
            base.initImages();

            // A completed award since the last fetch, or no stored list, forces a fresh fetch.
            // Clearing first means the table reports zero rows until the callback delivers a list.
            if (EscapeGameManager.getInstance().getAchievementMgr().AchievementAwarded
                || this.m_pAchievements == null)
            {
                this.clearScrollView();

                this.getAchievements();
            }
            else
            {
                // Built here, so Update does not build a fetched list's pictures again.
                this.buildAchievementImages();
            }

            this.updateScreen();
        }

        public override void releaseImages()
        {
            base.releaseImages();

            for (int i = 0; i < this.m_pAchievementImages.Count; i++)
                this.m_pAchievementImages[i] = null;
            this.m_pAchievementImages.Clear();
        }

        public override void close()
        {
            // Turns physics input back on before the view closes.
            PhysicsView.getInstance().PhysInput = true;

            base.close();
        }

        public override void onDeviceButtonBack()
        {
            EscapeAchievementsView.backPressed(this.getButtonByName(elvevioHash.hashValue("m_btBack")));
        }

        // gets achievement information
        public void getAchievements()
        {
            // With network calls disallowed, no fetch starts, the state stays STATE_NONE and the
            // next Update shows the networking-disabled popup.
            if (!MainApp.bNetworkCallsAllowed)
            {
                this.m_eGenericPopupType = ePopupType.POPUP_NETWORKING_DISABLED;
                this.m_bShowGenericPopup = true;
                return;
            }

            try
            {
                // Look up the first signed in gamer.
                if (Gamer.SignedInGamers.Count > 0)
                {
                    SignedInGamer gamer = Gamer.SignedInGamers[PlayerIndex.One];

                    // With no signed-in gamer, or a guest, nothing is fetched, the state stays
                    // STATE_NONE and the table stays empty.
                    if (!gamer.IsGuest)
                    {
                        // The state is set before the request starts, so a callback that runs at
                        // once cannot have its STATE_READY overwritten by this line.
                        m_eAchievementState = eAchievementState.STATE_WAITING_FOR_LIST;
                        gamer.BeginGetAchievements(GetAchievementsCallback, gamer);
                    }
                }
            }
            catch (GameUpdateRequiredException)
            {
                // An update-required error goes to the application's handler rather than to the
                // generic popup.
                MainApp.getInstance.HandleGameUpdateRequired();
            }
            catch (System.Exception)
            {
                this.m_eGenericPopupType = ePopupType.POPUP_UNKNOWN_ERROR;
                this.m_bShowGenericPopup = true;
            }
        }

        // update the screen with achievement information
        public void updateScreen()
        {
            this.m_pTableView.reloadData();
        }

        // builds the pictures of the stored achievement list and marks the fetch as taken up
        private void buildAchievementImages()
        {
            this.m_eAchievementState = eAchievementState.STATE_NONE;
            itlTexture image = null;
            // Appends one texture per achievement, decoded from its picture stream, and the using
            // block disposes each stream once its texture exists. The image list must be empty
            // beforehand, so that its indices line up with the collection.
            for (int i = 0; i < this.m_pAchievements.Count; i++)
            {
                using (Stream achivementImage = this.m_pAchievements[i].GetPicture())
                {
                    image = itlTexture.createInstance(Texture2D.FromStream(MainApp.graphics.GraphicsDevice, achivementImage));
                    this.m_pAchievementImages.Add(image);
                }
            }
        }

        // clears the achievement list
        private void clearScrollView()
        {
            // The lock keeps this reset from interleaving with a callback that is storing a list.
            lock (this.achievementsLockObject)
            {
                this.m_pAchievements = null;
                this.m_eAchievementState = eAchievementState.STATE_NONE;
            }
        }

        // get the achievements
        public AchievementCollection getAchievementCollection()
        {
            return this.m_pAchievements;
        }

        public int getAchievementCount()
        {
            // Zero while no list is stored, for example right after clearScrollView.
            if (this.m_pAchievements == null) return 0;

            return this.m_pAchievements.Count;
        }

        public itlTexture getAchievementImage(int iIndex)
        {
            // Returns null when no list is stored or the picture at that index is not built yet;
            // with six entries fetched and none built, every index yields null.
            if (this.m_pAchievements == null || iIndex >= this.m_pAchievementImages.Count) return null;

            return this.m_pAchievementImages[iIndex];
        }

        // callback
        protected void GetAchievementsCallback(IAsyncResult result)
        {
            // The gamer was passed as the request state. Anything else ends the callback and
            // leaves the state at STATE_WAITING_FOR_LIST.
            SignedInGamer gamer = result.AsyncState as SignedInGamer;

            if (gamer == null)
            {
                return;
            }

            try
            {
                lock (this.achievementsLockObject)
                {
                    // Update builds the pictures and reloads the table on the game loop.
                    this.m_pAchievements = gamer.EndGetAchievements(result);
                    this.m_eAchievementState = eAchievementState.STATE_READY;
                }
            }
            catch (GameUpdateRequiredException)
            {
                MainApp.getInstance.HandleGameUpdateRequired();
            }
            catch (System.Exception)
            {
                // A failure leaves the state at STATE_WAITING_FOR_LIST and raises the
                // unknown-error popup on the next Update.
                this.m_eGenericPopupType = ePopupType.POPUP_UNKNOWN_ERROR;
                this.m_bShowGenericPopup = true;
            }
        }
    }
}
