/*
 * A modal popup with a title, a description and Ok/Cancel buttons, whose text and layout are
 * picked by a popup type. createInstance registers the two static button handlers and loads the
 * layout, and LoadData caches the controls and their starting positions. initImages blocks physics
 * input and calls updateScreen for the current type, so setPopupType must come before it.
 * releaseImages puts back the cached layout and default titles. A button press closes the popup,
 * which restores physics input, then notifies m_pCallback once and clears it.
 */
using System;
using Microsoft.Xna.Framework;
using System.Text;

namespace Escape
{
    public class GenericPopupView : itrBaseView
    {
        /// <summary>
        /// Guards LoadData so controls are looked up only once; ClearObjects resets it together
        /// with the control references.
        /// </summary>
        bool m_bLoaded;
        ePopupType m_ePopupType;
        /// <summary>
        /// Holds the type that the latest setPopupType call replaced.
        /// </summary>
        ePopupType m_eLastPopupType;

        /// <summary>
        /// Called at most once per press, then set to null by the handler, so it must be assigned
        /// again for each showing.
        /// </summary>
        public EscapeGenericPopupDelegate m_pCallback;

        itrUIObjectImage m_pImgBlackBg;
        itrUIObjectText m_pTxtTitle;
        itrUIObjectText m_pTxtDescription;
        itrUIObjectButton m_pBtnOk;
        itrUIObjectButton m_pBtnCancel;
        /// <summary>
        /// Positions and sizes cached by LoadData, so releaseImages can undo the moves that
        /// updateScreen makes for each type.
        /// </summary>
        Vector2 m_vOkPosition;
        Vector2 m_vCancelPosition;
        Vector2 m_vTitleTextPos, m_vDescTextPos;
        /// <summary>
        /// Ok button's X with the description's Y, e.g. Ok at (300,500) and description at
        /// (240,320) gives (300,320), used by the single-button types.
        /// </summary>
        Vector2 m_vOkCentrePosition;
        Vector2 m_vBgSize;

        public bool IsLoaded
        {
            get { return m_bLoaded; }
        }

        /// <summary>
        /// The sender must be a button whose parent is a GenericPopupView, or the casts throw.
        /// close runs before the callback, so input is already restored when the callback runs.
        /// Clearing the callback afterwards means a repeated press notifies nobody.
        /// </summary>
        public static void okPressed(object sender)
        {
            itrUIObjectButton btn = (itrUIObjectButton)sender;

            GenericPopupView pPopup = (GenericPopupView)btn.getParent();

            EngineManager.Instance.GetGameManager().soundMenuBack();

            
            pPopup.close();

            if (pPopup.m_pCallback != null)
            {
                pPopup.m_pCallback.popupOkPressed();

                pPopup.m_pCallback = null;
            }
        }

        /// <summary>
        /// Same sequence as okPressed but calls popupCancelPressed.
        /// </summary>
        public static void cancelPressed(object sender)
        {
            itrUIObjectButton btn = (itrUIObjectButton)sender;

            GenericPopupView pPopup = (GenericPopupView)btn.getParent();

            EngineManager.Instance.GetGameManager().soundMenuBack();


            pPopup.close();

            if (pPopup.m_pCallback != null)
            {
                pPopup.m_pCallback.popupCancelPressed();

                pPopup.m_pCallback = null;
            }
        }

        /// <summary>
        /// The type starts as POPUP_NONE, which updateScreen has no case for, so until a type is
        /// set both buttons stay hidden and the text stays empty.
        /// </summary>
        public static GenericPopupView createInstance()
        {
            GenericPopupView pView = new GenericPopupView();

            if (pView == null)
                return null;

            // Now set up delegates
            pView.setFunction(new FUNC_PTR(okPressed), ELVEVIO.elvevioHash.hashValue("okPressed"));
            pView.setFunction(new FUNC_PTR(cancelPressed), ELVEVIO.elvevioHash.hashValue("cancelPressed"));

            EscapeGameManager.getInstance().LoadHudView(pView, EngineManager.Instance.getUiConfigFilename(UIConstants.UICONFIG_GENERICPOPUP));


            pView.m_ePopupType = ePopupType.POPUP_NONE;
            pView.m_eLastPopupType = ePopupType.POPUP_NONE;

            return pView;
        }

        public override void Render()
        {
            base.Render();
        }
        
        public override void ClearObjects()
        {
            base.ClearObjects();

            m_pTxtTitle = null;
            m_pTxtDescription = null;
            m_pBtnOk = null;
            m_pBtnCancel = null;
            m_pImgBlackBg = null;

            m_bLoaded = false;
        }

        /// <summary>
        /// Every lookup result is dereferenced, so the UI config has to contain all five named
        /// controls and m_imgBg. The buttons start hidden and the text empty until updateScreen
        /// fills them in.
        /// </summary>
        public override void LoadData(FileIO pFile)
        {
            if (m_bLoaded == true)
                return;

            base.LoadData(pFile);

            m_pTxtTitle = getTextByName(ELVEVIO.elvevioHash.hashValue("m_txtTitle"));
            m_pTxtDescription = getTextByName(ELVEVIO.elvevioHash.hashValue("m_txtDescription"));
            m_pBtnOk = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btOk"));
            m_pBtnCancel = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btCancel"));
            m_pImgBlackBg = getImageByName(ELVEVIO.elvevioHash.hashValue("m_imgBlackBg"));

            m_vOkPosition = m_pBtnOk.getPosition();
            m_vCancelPosition = m_pBtnCancel.getPosition();
            m_vTitleTextPos = m_pTxtTitle.getPosition();
            m_vDescTextPos = m_pTxtDescription.getPosition();

            m_vBgSize = getImageByName(ELVEVIO.elvevioHash.hashValue("m_imgBg")).getDimensions();

            m_vOkCentrePosition = new Vector2(m_vOkPosition.X, m_pTxtDescription.getPosition().Y);

            m_pBtnOk.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CONFIRM));
            m_pBtnCancel.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CANCEL));

            m_pTxtDescription.setText(null);
            m_pTxtTitle.setText(null);

            m_pBtnOk.setHidden(true);
            m_pBtnCancel.setHidden(true);


            m_bLoaded = true;
        }

        /// <summary>
        /// Empty override, so the base behaviour is not run for this popup.
        /// </summary>
        public override void PushCommonElementsFront()
        { ;
        }

        /// <summary>
        /// Input is reset and physics input turned off before the content for the current type is
        /// set. close reverses both.
        /// </summary>
        public override void initImages()
        {
            base.initImages();

            EscapeGameManager.getInstance().GetHudView().ResetInput();

            PhysicsView.getInstance().PhysInput = false;

            updateScreen();
        }

        /// <summary>
        /// Brings the controls back to the state LoadData left them in. The background fade is
        /// shown again even if hideBackgroundFade hid it.
        /// </summary>
        public override void releaseImages()
        {
            base.releaseImages();

            m_pImgBlackBg.setHidden(false);

            m_pBtnOk.setHidden(true);
            m_pBtnCancel.setHidden(true);
            m_pBtnOk.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CONFIRM));
            m_pBtnCancel.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CANCEL));
            // Cancel is resized to the Ok button's current dimensions.
            m_pBtnCancel.setFrame(m_pBtnOk.getDimensions().X, m_pBtnOk.getDimensions().Y);
            m_pBtnOk.setPosition(m_vOkPosition);
            m_pBtnCancel.setPosition(m_vCancelPosition);
            m_pTxtTitle.setCenter(m_vTitleTextPos.X, m_vTitleTextPos.Y);
            m_pTxtDescription.setCenter(m_vDescTextPos.X, m_vDescTextPos.Y);
            m_pTxtTitle.setText(null);
            m_pTxtDescription.setText(null);

            itrUIObjectImage pBg = getImageByName(ELVEVIO.elvevioHash.hashValue("m_imgBg"));

            // m_imgBg is looked up again here and only resized when found.
            if (pBg != null)
                pBg.setFrame(m_vBgSize.X, m_vBgSize.Y);

            m_pTxtTitle.setText(null);
        }

        /// <summary>
        /// Restores physics input before the base close, mirroring initImages.
        /// </summary>
        public override void close()
        {   
            PhysicsView.getInstance().PhysInput = true;
            EscapeGameManager.getInstance().GetHudView().ResetInput();

            base.close();
        }

        /// <summary>
        /// If Ok is hidden, as with POPUP_NONE, Back does nothing. With both buttons visible Back
        /// acts as Cancel, and with only Ok visible it acts as Ok.
        /// </summary>
        public override void onDeviceButtonBack()
        {
            if (!m_pBtnOk.getHidden())
            {
                if (!m_pBtnCancel.getHidden())
                {
                    cancelPressed(m_pBtnCancel);
                }
                else
                {
                    okPressed(m_pBtnOk);
                }
            }
        }

       
        /// <summary>
        /// Two-button types put both buttons at their cached positions. Single-button types hide
        /// Cancel and move Ok to m_vOkCentrePosition. POPUP_UNKNOWN_ERROR does not set a
        /// description, so text from setDescriptionText is kept. Types with no case change nothing.
        /// </summary>
        void updateScreen()
        {
            switch (m_ePopupType)
            {
                case ePopupType.POPUP_INTRO_ENDED:
                {
                    m_pBtnOk.setHidden(false);
                    m_pBtnCancel.setHidden(true);

                    m_pBtnOk.setPosition(m_vOkCentrePosition);
                    m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_INTRO_LEVELS_COMPLETE));
                    m_pBtnOk.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CONFIRM));
                    m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_INTRO_COMPLETE));
                    break;
                }
                case ePopupType.POPUP_TRIAL_FEATURE_NOT_AVAILABLE:
                {
                    m_pBtnOk.setHidden(false);
                    m_pBtnCancel.setHidden(false);

                    m_pBtnOk.setPosition(m_vOkPosition);
                    m_pBtnCancel.setPosition(m_vCancelPosition);
                    // ToUpper uses the current culture's casing rules.
                    m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_TRIAL_VERSION).ToUpper());
                    m_pBtnOk.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_UPGRADE));
                    m_pBtnCancel.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_LATER));
                    m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_FEATURE_NOT_AVAIL));
                    break;
                }
                case ePopupType.POPUP_TRIAL_UPSELL:
                {
                    m_pBtnOk.setHidden(false);
                    m_pBtnCancel.setHidden(false);

                    m_pBtnOk.setPosition(m_vOkPosition);
                    m_pBtnCancel.setPosition(m_vCancelPosition);
                    m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_UPSELL).ToUpper());
                    m_pBtnOk.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_UPGRADE));
                    m_pBtnCancel.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_LATER));
                    m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_UPSELL));
                    break;
                }
                case ePopupType.POPUP_PURCHASES_DISABLED:
                {
                    m_pBtnOk.setHidden(false);
                    m_pBtnCancel.setHidden(true);

                    m_pBtnOk.setPosition(m_vOkCentrePosition);
                    m_pBtnOk.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CONFIRM));
                    m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_ERROR));
                    m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_PURCHASES_DISABLED));
                    break;
                }
                case ePopupType.POPUP_NETWORKING_DISABLED:
                {
                    m_pBtnOk.setHidden(false);
                    m_pBtnCancel.setHidden(true);

                    m_pBtnOk.setPosition(m_vOkCentrePosition);
                    m_pBtnOk.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CONFIRM));
                    m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_ERROR));
                    m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_NETWORK_DISABLED));
                    break;
                }
                case ePopupType.POPUP_UNKNOWN_ERROR:
                {
                    m_pBtnOk.setHidden(false);
                    m_pBtnCancel.setHidden(true);

                    m_pBtnOk.setPosition(m_vOkCentrePosition);
                    m_pBtnOk.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CONFIRM));
                    m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_ERROR));
                     break;
                }
            }
        }



        /// <summary>
        /// Only records the type; the screen changes on the next initImages.
        /// </summary>
        public void setPopupType(ePopupType eType)
        {
            m_eLastPopupType = m_ePopupType;
            m_ePopupType = eType;
        }

        public ePopupType getPopupType()
        {
            return m_ePopupType;
        }

        /// <summary>
        /// Applied at once, but updateScreen overwrites it for every type with a case except
        /// POPUP_UNKNOWN_ERROR.
        /// </summary>
        public void setDescriptionText(string pString)
        {
            m_pTxtDescription.setText(pString);
        }

        public void setTitle(string pString)
        {
            m_pTxtTitle.setText(pString);
        }

        /// <summary>
        /// The setting lasts until releaseImages shows the fade again.
        /// </summary>
        public void hideBackgroundFade(bool bHidden)
        {
            m_pImgBlackBg.setHidden(bHidden);
        }
    }
}
