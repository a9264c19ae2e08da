/*
 * Runs the in-game HUD screen, turning drags on a full-screen swipe button into player moves and
 * deciding when the next, retry, menu and help buttons appear. The static callbacks are registered
 * under hashed names in createInstance. Each one fetches the single game view from
 * EscapeGameManager and works on its fields. LoadData must fill the text and button slots by name
 * before Setup, initImages or Render do any work, and ClearObjects empties those slots again.
 * Update checks the player state and tiles left each frame to show the score and buttons. Render
 * draws a 20-slot ripple pool and the game objects under a rotated HUD projection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELVEVIO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Escape
{
	public class EscapeGameView : itrBaseView
	{
		private enum eText
		{
			TXT_STAGE,
			TXT_DEBUG,
			TXT_COUNT,
		};

		private enum eImages
		{
			IMG_FAIL,
			IMG_SUCCESS,
			IMG_COUNT,
		};

		/// <summary>
		/// Besides naming buttons, these values double as swipe direction codes in m_iLastMove:
		/// BTN_NEXT is up, BTN_RETRY is down, BTN_MENU is left and BTN_COUNT is right, while
		/// BTN_SWIPE marks a fresh touch with no direction yet.
		/// </summary>
		private enum eButtons
		{
			BTN_NEXT,
			BTN_RETRY,
			BTN_MENU,
			BTN_QUESTION,
			BTN_SWIPE,
			BTN_COUNT,
		};

		/// <summary>
		/// Used only by swipeEnd: a release that moved less than 5 on both axes counts as a tap, so
		/// (100,100) to (103,102) is a tap.
		/// </summary>
		private const int SWIPE_MIN_DISTANCE = 5;
		private const int NUM_RIPPLES = 20;

		private itrUIObjectText[] m_pTxt = new itrUIObjectText[(int)eText.TXT_COUNT];
		private itrUIObjectImage[] m_pImg = new itrUIObjectImage[(int)eImages.IMG_COUNT];
		private itrUIObjectButton[] m_pBtn = new itrUIObjectButton[(int)eButtons.BTN_COUNT];
		/// <summary>
		/// Ring of ripple effects that startRipple reuses in turn, overwriting the oldest slot.
		/// </summary>
		private escRipple[] m_ripple = new escRipple[NUM_RIPPLES];
		private Vector2 m_vLastPos = Vector2.Zero;

		private bool m_bLoaded;
		private List<itrBaseUIObject> m_pGameRenderObjects;

		// slide support ops
		private int m_iTilesLeft;
		/// <summary>
		/// Index of the slot the next startRipple call overwrites, kept in 0..NUM_RIPPLES-1.
		/// </summary>
		private int m_iCurrentRipple;
		/// <summary>
		/// When true, Update shows the menu button and either next or retry; a valid swipe move
		/// sets it false and hides them.
		/// </summary>
		private bool m_bShowButtons;
		/// <summary>
		/// Direction code of the last swipe move tried, valid or not, so holding one direction
		/// triggers only one move.
		/// </summary>
		private byte m_iLastMove;
		/// <summary>
		/// Button that captured the current touch in HandleInputBegan; move and end events go only
		/// to it until ResetInput clears it.
		/// </summary>
		private itrUIObjectButton m_pLastBtn;
		private FileIO m_pMemoryStream;

		/// <summary>
		/// Hashes of the layout names, computed once in the constructor and used by LoadData to
		/// find the loaded text and buttons.
		/// </summary>
		private uint m_iStageTxtName;
		private uint m_iNextBtnName;
		private uint m_iRetryBtnName;
		private uint m_iMenuBtnName;
		private uint m_iQuestionBtnName;
		private uint m_iSwipeBtnName;

		public bool IsLoaded
		{
			get { return m_bLoaded; }
		}

		public static void pausePressed(System.Object sender)
		{
			// Input is reset on all five buttons so no half-finished press or swipe carries on
			// while paused.
			EscapeGameView pThis = (EscapeGameView)EscapeGameManager.getInstance().GetHudView(EscapeGameManager.eView.VIEW_GAME);
			pThis.m_pBtn[(int)eButtons.BTN_SWIPE].ResetInput();
			pThis.m_pBtn[(int)eButtons.BTN_RETRY].ResetInput();
			pThis.m_pBtn[(int)eButtons.BTN_NEXT].ResetInput();
			pThis.m_pBtn[(int)eButtons.BTN_QUESTION].ResetInput();
			pThis.m_pBtn[(int)eButtons.BTN_MENU].ResetInput();

			EscapeGameManager.getInstance().pause();
			pThis.m_bShowButtons = true;
			EscapeGameManager.getInstance().soundMenuForward();
		}

		public static void restartPressed(System.Object sender)
		{
			EscapeGameManager.getInstance().setGameState(EscapeGameManager.eGameState.GAME_STATE_RESTART);
			EscapeGameManager.getInstance().soundMenuForward();
		}

		public static void nextPressed(System.Object sender)
		{
			EscapeGameManager.getInstance().setGameState(EscapeGameManager.eGameState.GAME_STATE_NEW_GAME);
			EscapeGameManager.getInstance().soundMenuForward();
		}

		public static void helpPressed(System.Object sender)
		{
			EscapeGameView pThis = (EscapeGameView)EscapeGameManager.getInstance().GetHudView(EscapeGameManager.eView.VIEW_GAME);

			// Opening the help view leaves this view's captured button stale, so ResetInput drops
			// it before the next touch.
			ViewManager.getInstance().pushView(EscapeGameManager.getInstance().GetHudView(EscapeGameManager.eView.VIEW_HOWTO), false);
			pThis.m_bShowButtons = true;
			pThis.ResetInput();
			EscapeGameManager.getInstance().soundMenuForward();
		}

		public static void swipeBegan(System.Object sender)
		{
			EscapeGameView pThis = (EscapeGameView)EscapeGameManager.getInstance().GetHudView(EscapeGameManager.eView.VIEW_GAME);

			// Swipe distances are measured from this point, and the direction code BTN_SWIPE
			// matches no move direction, so the first direction seen is always tried.
			pThis.m_vLastPos.X = pThis.m_pBtn[(int)eButtons.BTN_SWIPE].GetX();
			pThis.m_vLastPos.Y = pThis.m_pBtn[(int)eButtons.BTN_SWIPE].GetY();
			pThis.m_iLastMove = (byte)eButtons.BTN_SWIPE;
		}

		public static void swipeEnd(System.Object sender)
		{
			EscapeGameView pThis = (EscapeGameView)EscapeGameManager.getInstance().GetHudView(EscapeGameManager.eView.VIEW_GAME);

			// how far did we go from last one
			int iXChange = pThis.m_pBtn[(int)eButtons.BTN_SWIPE].GetX() - (int)pThis.m_vLastPos.X;
			// The distance runs from the point of the last processed move, not from where the
			// touch began. A release just after a move mid-drag can therefore count as a tap.
			int iYChange = pThis.m_pBtn[(int)eButtons.BTN_SWIPE].GetY() - (int)pThis.m_vLastPos.Y;

			// if the change is below a threshold we will assume a click,
				// so we will show buttons
			byte iLastMove;
			if( Math.Abs(iXChange) < SWIPE_MIN_DISTANCE && Math.Abs(iYChange) < SWIPE_MIN_DISTANCE)
			{
				pThis.m_bShowButtons = true;
				return;
			}

			// otherwise we will assume a swipe and do not show buttons
				// and we will process the swipe in the appropriate move direciton
			if ( Math.Abs(iXChange) > Math.Abs(iYChange) )
			{	//horizontal movement
				// When both axes move by the same amount, the vertical branch wins; for example
				// (+6,+6) becomes a down move.
				if( iXChange < 0)
				{	//left
					iLastMove = (byte)eButtons.BTN_MENU;
				}
				else
				{	//right
					iLastMove = (byte)eButtons.BTN_COUNT;
				}
			}
			else
			{	//vertical movement
				if (iYChange < 0)
				{	// up
					iLastMove = (byte)eButtons.BTN_NEXT;
				}
				else
				{
					iLastMove = (byte)eButtons.BTN_RETRY;
				}
			}

			// only process the move if it differs from last one
			if (iLastMove == pThis.m_iLastMove)
				return;

			// do the move, record if it was valid or not
			bool bValidMove = false;
			// Every branch above sets one of these four codes, so bValidMove always comes from one
			// player move.
			switch (iLastMove)
			{
				case (byte)eButtons.BTN_MENU:		bValidMove = escPlayer.MoveLeft();	break;
				case (byte)eButtons.BTN_COUNT:		bValidMove = escPlayer.MoveRight();	break;
				case (byte)eButtons.BTN_NEXT:		bValidMove = escPlayer.MoveUp();	break;
				case (byte)eButtons.BTN_RETRY:		bValidMove = escPlayer.MoveDown();	break;
			}

			// reset so incremetaal is ok
			pThis.m_vLastPos.X = pThis.m_pBtn[(int)eButtons.BTN_SWIPE].GetX();
			pThis.m_vLastPos.Y = pThis.m_pBtn[(int)eButtons.BTN_SWIPE].GetY();
			// The code is stored even when the move failed, so the same direction is not tried
			// again until the direction changes.
			pThis.m_iLastMove = iLastMove;

			// if the move was not valid then allow buttons to be shown
			pThis.m_bShowButtons = !bValidMove;
		}

		public static void swipeMove(System.Object sender)
		{
			EscapeGameView pThis = (EscapeGameView)EscapeGameManager.getInstance().GetHudView(EscapeGameManager.eView.VIEW_GAME);

			// how far did we go from last one
			int iXChange = pThis.m_pBtn[(int)eButtons.BTN_SWIPE].GetX() - (int)pThis.m_vLastPos.X;
			int iYChange = pThis.m_pBtn[(int)eButtons.BTN_SWIPE].GetY() - (int)pThis.m_vLastPos.Y;

			// if the no change then ignore it
			byte iLastMove;
			// The button sends move events even without movement, and these are dropped before any
			// direction is chosen.
			if (0 == iXChange && 0 == iYChange)
				return;

			// process the swipe in the appropriate move direciton
			if (Math.Abs(iXChange) > Math.Abs(iYChange))
			{	//horizontal movement
				if (iXChange < 0)
				{	//left
					iLastMove = (byte)eButtons.BTN_MENU;
				}
				else
				{	//right
					iLastMove = (byte)eButtons.BTN_COUNT;
				}
			}
			else
			{	//vertical movement
				if (iYChange < 0)
				{	// up
					iLastMove = (byte)eButtons.BTN_NEXT;
				}
				else
				{
					iLastMove = (byte)eButtons.BTN_RETRY;
				}
			}

			// only process the move if it differs from last one
			if (iLastMove == pThis.m_iLastMove)
				return;

			// do the move, record if it was valid or not
			bool bValidMove = false;
			switch (iLastMove)
			{
				case (byte)eButtons.BTN_MENU:		bValidMove = escPlayer.MoveLeft();	break;
				case (byte)eButtons.BTN_COUNT:		bValidMove = escPlayer.MoveRight(); break;
				case (byte)eButtons.BTN_NEXT:		bValidMove = escPlayer.MoveUp();	break;
				case (byte)eButtons.BTN_RETRY:		bValidMove = escPlayer.MoveDown();	break;
			}

			// reset so incremetaal is ok
			pThis.m_vLastPos.X = pThis.m_pBtn[(int)eButtons.BTN_SWIPE].GetX();
			pThis.m_vLastPos.Y = pThis.m_pBtn[(int)eButtons.BTN_SWIPE].GetY();
			pThis.m_iLastMove = iLastMove;

			// if the move was not valid then allow buttons to be shown
			pThis.m_bShowButtons = !bValidMove;
		}

		/// <summary>
		/// Private, so createInstance is the only way to build the view, and it also registers
		/// callbacks and makes the ripples.
		/// </summary>
		private EscapeGameView()
		{
			m_iStageTxtName = elvevioHash.hashValue("completeText");
			m_iNextBtnName = elvevioHash.hashValue("nextBtn");
			m_iRetryBtnName = elvevioHash.hashValue("retryBtn");
			m_iMenuBtnName = elvevioHash.hashValue("menuBtn");
			m_iQuestionBtnName = elvevioHash.hashValue("helpBtn");
			m_iSwipeBtnName = elvevioHash.hashValue("swipeBtn");
		}

		public static EscapeGameView createInstance(escObject[] pEscObj)
		{
			EscapeGameView This = new EscapeGameView();
			if (This == null)
			{
				return null;
			}

			// The layout refers to these callbacks by the hashed names, so a renamed string here
			// breaks the link to its button.
			This.setFunction(new FUNC_PTR(pausePressed), elvevioHash.hashValue("showPause"));
			This.setFunction(new FUNC_PTR(restartPressed), elvevioHash.hashValue("retryLevel"));
			This.setFunction(new FUNC_PTR(nextPressed), elvevioHash.hashValue("nextLevel"));
			This.setFunction(new FUNC_PTR(helpPressed), elvevioHash.hashValue("showHelp"));
			This.setFunction(new FUNC_PTR(swipeBegan), elvevioHash.hashValue("swipeBegan"));
			This.setFunction(new FUNC_PTR(swipeMove), elvevioHash.hashValue("swipeMove"));
			This.setFunction(new FUNC_PTR(swipeEnd), elvevioHash.hashValue("swipeEnd"));

			int i;
			for (i = 0; i < (int)eImages.IMG_COUNT; ++i)
			{
				This.m_pImg[i] = null;
			}
			
			for (i = 0; i < (int)eButtons.BTN_COUNT; ++i)
			{
				This.m_pBtn[i] = null;
			}

			for (i = 0; i < (int)eText.TXT_COUNT; ++i)
			{
				This.m_pTxt[i] = null;
			}

			for (i = 0; i < NUM_RIPPLES; ++i)
				This.m_ripple[i] = escRipple.createInstance();

			This.m_pGameRenderObjects = new List<itrBaseUIObject>();
			// pEscObj must hold at least ESCAPE_OBJ_COUNT objects; they are the game pieces
			// updated and drawn on each frame.
			for (i = 0; i < (int)EscapeGameManager.eObjParams.ESCAPE_OBJ_COUNT; ++i)
			{
				This.m_pGameRenderObjects.Add(pEscObj[i]);
			}

			// add text for debugging
			This.m_pTxt[(int)eText.TXT_DEBUG] = itrUIObjectText.createInstance(64, This);
			This.m_pTxt[(int)eText.TXT_DEBUG].setFont(FontConstants.FONT_VERDANA20STROKED);
			This.m_pTxt[(int)eText.TXT_DEBUG].setAlignment(Font.Alignment.ALIGN_CENTER);
			This.m_pTxt[(int)eText.TXT_DEBUG].setCenter(240, 10);
			This.PushViewRender(This.m_pTxt[(int)eText.TXT_DEBUG]);

			// create file to store a save state
			uint iSaveSize = 0;
			// The buffer is sized with SaveSize first, and the starting state is written into it
			// only if the buffer was created.
			This.SaveSize(ref iSaveSize);

			This.m_pMemoryStream = FileIO.createInstance(iSaveSize);
			if (This.m_pMemoryStream != null)
			{
				This.Save(This.m_pMemoryStream);
				This.m_pMemoryStream.reset();
			}
			
			This.m_bShowButtons = true;
			This.m_bOpaque = true;

			return This;
		}

		~EscapeGameView()
		{
			// The finalizer releases the UI objects and closes the save-state buffer.
			ClearObjects();
			FileIO.close(m_pMemoryStream);
		}

		public void Pause()
		{
		}

		public override void Reset()
		{}

		public void Setup()
		{
			// Setup runs only once the objects are loaded, so it returns early until LoadData has
			// set m_bLoaded. It has the same body as initImages, and both need the buttons filled
			// in by LoadData.
			if (!m_bLoaded)
			{
				return;
			}
           			
			EscapeGameManager.getInstance().initGameAssets();
			m_pBtn[(int)eButtons.BTN_MENU].setEnable(true);
			m_iTilesLeft = EscapeGameManager.getInstance().getTilesLeft();

			m_pTxt[(int)eText.TXT_STAGE].setHidden(true);
			m_pTxt[(int)eText.TXT_DEBUG].setHidden(true);

			m_bShowButtons = true;
			for (byte i = 0; i < NUM_RIPPLES; ++i)
			{
				m_ripple[i].ResetInput();
			}

			for (int i = 0; i < (int)eButtons.BTN_COUNT; ++i)
			{
				// Each button, the swipe area included, gets a touch area 10 larger than its drawn
				// size on each axis; for example 40x30 becomes 50x40. Every slot must have been
				// found by LoadData.
				m_pBtn[i].setTouchSize(m_pBtn[i].getDimensions().X + 10, m_pBtn[i].getDimensions().Y + 10);
			}

			ResetInput();

		}

		public void LoadDefault()
		{

		}

		public override void LoadData(FileIO pFile)
		{
			// A second call does nothing, so the lookups below are not repeated until ClearObjects
			// clears m_bLoaded.
			if (m_bLoaded)
			{
				return;
			}

			// The base class loads the layout objects first, so the name lookups below can find
			// them.
			base.LoadData(pFile);

			m_pTxt[(int)eText.TXT_STAGE]				= getTextByName(m_iStageTxtName);

			m_pBtn[(int)eButtons.BTN_NEXT]				= getButtonByName(m_iNextBtnName);

			m_pBtn[(int)eButtons.BTN_RETRY]				= getButtonByName(m_iRetryBtnName);

			m_pBtn[(int)eButtons.BTN_MENU]				= getButtonByName(m_iMenuBtnName);

			m_pBtn[(int)eButtons.BTN_QUESTION]			= getButtonByName(m_iQuestionBtnName);

			m_pBtn[(int)eButtons.BTN_SWIPE]				= getButtonByName(m_iSwipeBtnName);

			m_bLoaded = true;    // now everything is loaded
		}

		public override void Update(float fTimeElapsed)
        {
			// The state is read before the objects update so that a change made during this frame
			// can be spotted below.
			byte iState = EscapeGameManager.getInstance().getPlayer().GetState();

			base.Update(fTimeElapsed);

			int i;
			for (i = 0; i < NUM_RIPPLES; ++i)
			{
				m_ripple[i].Update(fTimeElapsed);
			}

			for (i = 0; i < m_pGameRenderObjects.Count; ++i)
			{
				m_pGameRenderObjects[i].Update(fTimeElapsed);
			}
			
			
			bool bWonLevel = false;
			byte iStateUpdated = EscapeGameManager.getInstance().getPlayer().GetState();
			if (iStateUpdated != iState)
			{
				// A loss shows the buttons, and goes on as a win when the manager reports a valid
				// score.
				if (iStateUpdated == escPlayer.PLAYER_STATE_DEAD_LOSS)
				{
					m_bShowButtons = true;
					if (EscapeGameManager.getInstance().getScoreValid())
					{
						bWonLevel = true;
					}
				}
			}

			// if the number of tiles left changes - update buttons
			int iTilesLeft = EscapeGameManager.getInstance().getTilesLeft();
			// m_iTilesLeft caches the last count seen, so this block runs only on the frame the
			// count changes.
			if (m_iTilesLeft != iTilesLeft)
			{
				m_iTilesLeft = iTilesLeft;

				// Reaching one tile left, outside the game-over state, shows the buttons and
				// counts as a win when the manager reports a valid score.
				if (1 == m_iTilesLeft && EscapeGameManager.eGameState.GAME_STATE_OVER != EscapeGameManager.getInstance().getGameState())
				{
					m_bShowButtons = true;
					if (EscapeGameManager.getInstance().getScoreValid() || bWonLevel)
					{
						bWonLevel = true;
					}
				}
			}

			// Only a win updates the score and shows the score text; Setup and initImages hide it
			// again.
			if (bWonLevel)
			{
				m_bShowButtons = true;
				
				// update the score and show it
				EscapeGameManager.getInstance().updateScore();

				EscapeGameManager.eGameMode eMode = EscapeGameManager.getInstance().getGameMode();
				switch (eMode)
				{
				case EscapeGameManager.eGameMode.GAME_MODE_EASY:
					m_pTxt[(int)eText.TXT_STAGE].setText("Puzzles completed: " + EscapeGameManager.getInstance().getEasyScore());
					break;
				case EscapeGameManager.eGameMode.GAME_MODE_MEDIUM:
					m_pTxt[(int)eText.TXT_STAGE].setText("Puzzles completed: " + EscapeGameManager.getInstance().getMediumScore());
					break;
				case EscapeGameManager.eGameMode.GAME_MODE_HARD:
					m_pTxt[(int)eText.TXT_STAGE].setText("Puzzles completed: " + EscapeGameManager.getInstance().getHardScore());
					break;
				default:
					// Modes without their own branch show the intro score over the intro level
					// count, for example "Puzzles completed: 3/20".
					m_pTxt[(int)eText.TXT_STAGE].setText("Puzzles completed: " + EscapeGameManager.getInstance().getIntroScore() + "/" + (int)EscapeGameManager.eGridParams.PARAM_INTRO_LEVELS_COUNT);
					break;		
				}

				m_pTxt[(int)eText.TXT_STAGE].setHidden(false);
			}

			if (m_bShowButtons)
			{
				// A level is complete when one tile is left or the game is over. Then next is
				// shown instead of retry, otherwise retry is shown instead of next.
				bool bLevelComplete = m_iTilesLeft == 1 || EscapeGameManager.eGameState.GAME_STATE_OVER == EscapeGameManager.getInstance().getGameState();
				m_pBtn[(int)eButtons.BTN_NEXT].setEnable(bLevelComplete);
				m_pBtn[(int)eButtons.BTN_NEXT].setHidden(!bLevelComplete);

				m_pBtn[(int)eButtons.BTN_RETRY].setEnable(!bLevelComplete);
				m_pBtn[(int)eButtons.BTN_RETRY].setHidden(bLevelComplete);
			}
			else
			{
				m_pBtn[(int)eButtons.BTN_NEXT].setEnable(false);
				m_pBtn[(int)eButtons.BTN_NEXT].setHidden(true);

				m_pBtn[(int)eButtons.BTN_RETRY].setEnable(false);
				m_pBtn[(int)eButtons.BTN_RETRY].setHidden(true);
			}

			m_pBtn[(int)eButtons.BTN_MENU].setEnable(m_bShowButtons);
			m_pBtn[(int)eButtons.BTN_MENU].setHidden(!m_bShowButtons);

			// show a question mark on the tutorial levels
			// so the player can peek at the help
			bool bShowPeekInfo = EscapeGameManager.eGameMode.GAME_MODE_INTRO == EscapeGameManager.getInstance().getGameMode();
			bShowPeekInfo |= (EscapeGameManager.eGameMode.GAME_MODE_INTRO_2 == EscapeGameManager.getInstance().getGameMode());
			bShowPeekInfo |= (EscapeGameManager.eGameMode.GAME_MODE_INTRO_3 == EscapeGameManager.getInstance().getGameMode());
			m_pBtn[(int)eButtons.BTN_QUESTION].setEnable(bShowPeekInfo);
			m_pBtn[(int)eButtons.BTN_QUESTION].setHidden(!bShowPeekInfo);
		}

		public override void HandleInputBegan(TouchCollection touches, ref bool bValid)
		{
			// Elements are tried in list order, and the first button that reports a valid touch
			// captures it and stops the loop. Non-button elements that accept the touch do not
			// stop it.
			for (int i = 0; i < m_listOfElementsInput.Count; ++i)
			{
				m_listOfElementsInput[i].HandleInputBegan(touches, ref bValid);

				if (bValid && 
					m_listOfElementsInput[i].getType() == itrBaseUIObject.eUIObjectType.UI_TYPE_BUTTON)
				{
					m_pLastBtn = (itrUIObjectButton)m_listOfElementsInput[i];
					return;
				}
			}
		}

		public override void HandleInputMove(TouchCollection touches)
		{
			for (int i = 0; i < m_listOfElementsInput.Count; ++i)
			{
				if (m_listOfElementsInput[i] == m_pLastBtn)
				{
					m_listOfElementsInput[i].HandleInputMove(touches);
				}
			}
		}

		public override void HandleInputEnd(TouchCollection touches)
		{
			for (int i = 0; i < m_listOfElementsInput.Count; ++i)
			{
				if (m_listOfElementsInput[i] == m_pLastBtn)
				{
					m_listOfElementsInput[i].HandleInputEnd(touches);
				}
			}

			// Dropping the captured button here means the next touch must start again with
			// HandleInputBegan.
			ResetInput();
		}
		public override void HandleInputPersist(TouchCollection touches, ref bool bValid)
		{
			base.HandleInputPersist(touches, ref bValid);
		}

		public override void Render()
		{
			if (!m_bLoaded)
				return;

			// Off-center projection with the axes swapped: the screen's half height sets left and
			// right, and its half width sets bottom and top. On an 800x480 screen that gives
			// -240..240 by -400..400, which the HUD rotation matrix then turns into place.
			Vector2 bottomPoint = new Vector2(MainApp.getInstance.getActualScreenWidthHalf(), MainApp.getInstance.getActualScreenHeightHalf());
			Vector2 topPoint = -bottomPoint;
			MainApp.getInstance.getHudEffect.Projection = Matrix.CreateOrthographicOffCenter(
				topPoint.Y, bottomPoint.Y, 
				topPoint.X, bottomPoint.X,
				0, 10);

			// World moves the top-left origin to the center by half the screen size, then applies
			// the HUD rotation.
			Matrix hudmat = Matrix.Multiply(Matrix.CreateTranslation(-MainApp.getInstance.getActualScreenWidthHalf(), -MainApp.getInstance.getActualScreenHeightHalf(), 0), PhysicsView.getInstance().m_hudRotMatZero);
			MainApp.getInstance.getHudEffect.World = hudmat;

			// Ripples are drawn first, then the game objects, then the base view's UI elements
			// last.
			for (int i = 0; i < NUM_RIPPLES; ++i)
				m_ripple[i].Render(MainApp.getInstance.getHudEffect);
							
			for (int i = 0; i < m_pGameRenderObjects.Count; ++i)
			{
				m_pGameRenderObjects[i].Render(MainApp.getInstance.getHudEffect);
			}

			base.Render();
		}

		public override void ResetInput()
		{
			base.ResetInput();
			m_pLastBtn = null;
		}

		public override void ClearObjects()
		{
			base.ClearObjects();

			m_pTxt[(int)eText.TXT_STAGE] = null;

			m_pBtn[(int)eButtons.BTN_NEXT] = null;

			m_pBtn[(int)eButtons.BTN_RETRY] = null;

			m_pBtn[(int)eButtons.BTN_MENU] = null;

			m_pBtn[(int)eButtons.BTN_QUESTION] = null;

			m_pBtn[(int)eButtons.BTN_SWIPE] = null;

			m_pLastBtn = null;

			m_bLoaded = false;
		}

		public override void PushCommonElementsFront()
		{
			PushViewRender(m_pTxt[(int)eText.TXT_STAGE]);
		}

		public override void PushCommonElementsBack()
		{
		}
		
		public void startRipple(Vector2 vCentre, byte iForce)
		{
			// Slots are reused in turn: after slot 19 the index wraps to 0 and overwrites the
			// oldest ripple.
			m_ripple[m_iCurrentRipple].Start(vCentre, iForce);
			m_iCurrentRipple = (m_iCurrentRipple + 1) % NUM_RIPPLES;
		}

		public bool escape()
		{
			// Escape acts as a pause press and always reports the key as handled.
			pausePressed(m_pBtn[(int)eButtons.BTN_MENU]);
			return true;
		}

		public escRipple getLastRipple()
		{
			// Returns the fixed slot at index NUM_RIPPLES - 1 (19), whichever ripple was started
			// last.
			return m_ripple[NUM_RIPPLES - 1];
		}

		public override void SaveSize(ref uint iSize)
		{
			base.SaveSize(ref iSize);
			// Two bytes are added to the base size, and createInstance uses the total to size the
			// save-state buffer.
			iSize += sizeof(byte);		// current ripple
			iSize += sizeof(byte);		// show buttons
		}

		public override void Save(FileIO pFile)
		{
			base.Save(pFile);
		}

		public override void Load(FileIO pFile)
		{
			base.Load(pFile);
		}
		public override void onDeviceButtonBack()
		{
			// The device back button pauses the game just as the menu button does.
			pausePressed(m_pBtn[(int)eButtons.BTN_MENU]);
		}

		public override void initImages()
		{
			base.initImages();

			// Same reset as Setup, but it runs after the base images are set up and has no
			// m_bLoaded guard, so LoadData must already have filled the button slots.
			EscapeGameManager.getInstance().initGameAssets();
			m_pBtn[(int)eButtons.BTN_MENU].setEnable(true);
			m_iTilesLeft = EscapeGameManager.getInstance().getTilesLeft();

			m_pTxt[(int)eText.TXT_STAGE].setHidden(true);
			m_pTxt[(int)eText.TXT_DEBUG].setHidden(true);

			m_bShowButtons = true;
			for (byte i = 0; i < NUM_RIPPLES; ++i)
			{
				m_ripple[i].ResetInput();
			}

			for (int i = 0; i < (int)eButtons.BTN_COUNT; ++i)
			{
				m_pBtn[i].setTouchSize(m_pBtn[i].getDimensions().X + 10, m_pBtn[i].getDimensions().Y + 10);
			}

			ResetInput();

		}
	}
}
