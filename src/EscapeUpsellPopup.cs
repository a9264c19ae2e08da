/*
 * Shows a popup that offers the full game, with a purchase button and a Later button.
 * createInstance registers the two static button handlers under hashed names. LoadData finds the
 * title, description and both buttons by hashed name once and fills in their text. LoadData must
 * run before setPopupState, setDescriptionText or close, because those methods use the fields it
 * sets. setPopupState switches the texts for the trial, difficulty and exit cases. close puts the
 * popup back to its normal texts and turns physics input back on in PhysicsView.
 */
using System;
using System.Text;

using ELVEVIO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;


namespace Escape
{
	public class EscapeUpsellPopup : itrBaseView
	{
		/// <summary>
		/// EASY, MEDIUM and HARD show a difficulty-specific description under the trial-version
		/// header. EXITING renames Later to Quit, and laterPressed then exits the app instead of
		/// closing the popup.
		/// </summary>
		public enum eUpsellState {
			UPSELL_STATE_NORMAL = 0,
			UPSELL_STATE_EASY,
			UPSELL_STATE_MEDIUM,
			UPSELL_STATE_HARD,
			UPSELL_STATE_EXITING,
		}
		private itrUIObjectButton m_pBtnPurchaseGame;
		private itrUIObjectButton m_pBtnLater;
		private itrUIObjectText m_pTxtDescription;
		private itrUIObjectText m_pTxtTitle;

		private bool m_bLoaded;

		private eUpsellState m_eUpsellState;

		public bool IsLoaded
		{
			get { return m_bLoaded; }
		}

		/// <summary>
		/// The sender must be a button whose parent is this popup. A press is ignored unless the
		/// popup is the current view. In the exiting state the app quits; in every other state the
		/// popup only closes.
		/// </summary>
		public static void laterPressed(Object sender) {
			itrUIObjectButton btn = (itrUIObjectButton)sender;
			EscapeUpsellPopup view = (EscapeUpsellPopup)btn.getParent();

			if(ViewManager.getInstance().getCurrentView() != view)
			{
				// Stale input captured.
				return;
			}
			EscapeGameManager.getInstance().soundMenuBack();

			// The state is read before close, because close resets it to NORMAL.
			if(view.m_eUpsellState == eUpsellState.UPSELL_STATE_EXITING) {
				MainApp.getInstance.Exit();
				return;
			}

			view.close();
		}

		/// <summary>
		/// Closes the popup first, which resets its state and turns physics input back on, and then
		/// opens the marketplace.
		/// </summary>
		public static void purchasePressed(Object sender) {
			EscapeGameManager.getInstance().soundMenuForward();

			itrUIObjectButton btn = (itrUIObjectButton)sender;
			EscapeUpsellPopup view = (EscapeUpsellPopup)btn.getParent();
			view.close();

			MainApp.getInstance.ShowMarketplace();
		}

		public static EscapeUpsellPopup createInstance()
		{
			EscapeUpsellPopup pInstance = new EscapeUpsellPopup();
			if(pInstance == null)
			{
				return null;
			}

			// The view stores each handler under the hash of its name string, so the name here
			// must match the one hashed on the button side.
			pInstance.setFunction(new FUNC_PTR(EscapeUpsellPopup.laterPressed), elvevioHash.hashValue("laterPressed"));
			pInstance.setFunction(new FUNC_PTR(EscapeUpsellPopup.purchasePressed), elvevioHash.hashValue("purchasePressed"));

			return pInstance;
		}

		public override void Render()
		{
			base.Render();
		}

		/// <summary>
		/// Clearing m_bLoaded lets the next LoadData look up the objects again instead of returning
		/// early.
		/// </summary>
		public override void ClearObjects()
		{
			base.ClearObjects();

			m_pBtnPurchaseGame = null;
			m_pBtnLater = null;
			m_pTxtTitle = null;
			m_pTxtDescription = null;
			m_bLoaded = false;
		}

		public override void LoadData(FileIO pFile)
		{
			// Only want to load once.
			if(m_bLoaded == true)
			{
				return;
			}

			base.LoadData(pFile);

			// These texts match the NORMAL case of setPopupState, so a freshly loaded popup looks
			// the same as one reset by close.
			m_pTxtTitle = getTextByName(elvevioHash.hashValue("m_txtTitle"));
			m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_UPSELL).ToUpper());

			m_pTxtDescription = getTextByName(elvevioHash.hashValue("m_txtDescription"));
			m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_UPSELL));

			m_pBtnLater = getButtonByName(elvevioHash.hashValue("m_btLater"));
			m_pBtnLater.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_LATER));

			m_pBtnPurchaseGame = getButtonByName(elvevioHash.hashValue("m_btPurchase"));
			m_pBtnPurchaseGame.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_UNLOCK_FULL));

			// The flag is set only at the end, so if any lookup or setter above throws, the flag
			// stays false and a later call tries the whole load again.
			m_bLoaded = true;
		}

		public override void initImages()
		{
			base.initImages();
		}

		public override void releaseImages()
		{
			base.releaseImages();
		}

		/// <summary>
		/// Order matters: input is reset and physics input turned back on before the texts are
		/// restored. setPopupState then needs the fields from LoadData to be set.
		/// </summary>
		public override void close()
		{
			ResetInput();
			PhysicsView.getInstance().PhysInput = true;
			setPopupState(eUpsellState.UPSELL_STATE_NORMAL);
			base.close();
		}

		/// <summary>
		/// The device back button always exits the app, whatever the popup state, unlike Later,
		/// which only exits in EXITING.
		/// </summary>
		public override void onDeviceButtonBack()
		{
			MainApp.getInstance.Exit();
		}

		/// <summary>
		/// The state is stored before the switch, so a value outside the enum is kept but leaves
		/// every text unchanged.
		/// </summary>
		public void setPopupState(eUpsellState eState)
		{
			m_eUpsellState = eState;

			switch(m_eUpsellState)
			{
				case eUpsellState.UPSELL_STATE_NORMAL:
				{
					m_pBtnLater.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_LATER));
					m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_UPSELL));
					m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_UPSELL).ToUpper());
					break;
				}
				case eUpsellState.UPSELL_STATE_EASY:
				{
					m_pBtnLater.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_LATER));
					m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_UPSELL_EASY));
					m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_TRIAL_VERSION).ToUpper());
					break;
				}
				case eUpsellState.UPSELL_STATE_MEDIUM:
				{
					m_pBtnLater.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_LATER));
					m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_UPSELL_MEDIUM));
					m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_TRIAL_VERSION).ToUpper());
					break;
				}
				case eUpsellState.UPSELL_STATE_HARD:
				{
					m_pBtnLater.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_LATER));
					m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_UPSELL_HARD));
					m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_TRIAL_VERSION).ToUpper());
					break;
				}
				case eUpsellState.UPSELL_STATE_EXITING:
				{
					m_pBtnLater.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_QUIT));
					m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_UPSELL));
					m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_UPSELL).ToUpper());
					break;
				}
			}
		}

		/// <summary>
		/// The replacement text lasts only until the next setPopupState or close, which both
		/// rewrite the description.
		/// </summary>
		public void setDescriptionText(string sText)
		{
			m_pTxtDescription.setText(sText);
		}
	}
}
