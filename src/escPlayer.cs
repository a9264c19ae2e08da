/*
 * Drives the player piece on a grid of tiles. It finds the destination tile for a move, slides and
 * arcs the sprite there over several frames, switches off the tile it left, and decides win or
 * loss after each landing. The static Move* calls, or a move queued in m_eNextMove and replayed by
 * Update, go through Go*. Go* uses GetNextTile and SetMoveDistance to fix the destination and
 * speed. Each Update then runs UpdateControlState, base.Update, UpdateScreenPos,
 * UpdateAnimationState and UpdateAnimation in that order, and these steps share m_eControlState,
 * m_fMoveDistance, m_eLastMove and m_eNextAnim. Animation work needs InitAssets to have run first,
 * because Update returns early while m_pMainAnimControllerData is null.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Escape
{
	/// <summary>
	/// The logical cell m_vGridPos jumps to the destination as soon as a move starts. The drawn
	/// position then closes the remaining distance over the following Updates.
	/// </summary>
	public class escPlayer : escObject
	{
		/// <summary>
		/// Number of points in m_vCircle; the last point repeats the first to close the ring.
		/// </summary>
		public const int SEGMENTS_SHADOW = 17;

		/// <summary>
		/// Size of m_vCircleRender: three vertices per shadow segment, 17 × 3.
		/// </summary>
		public const int SEGMENTS_SHADOW_VERTS = 51;

		public const int PLAYER_OFFSET_X = 0;

		public const int PLAYER_OFFSET_Y = 0;

		/// <summary>
		/// Values held in the base state (GetState/SetState); a win or a loss each end play in its
		/// own state.
		/// </summary>
		public const int PLAYER_STATE_IDLE = 0;

		public const int PLAYER_STATE_DEAD_WIN = 1;

		public const int PLAYER_STATE_DEAD_LOSS = 2;

		public const int PLAYER_STATE_INACTIVE = 3;

		/// <summary>
		/// Sub-steps of the loss sequence kept in m_iAnimDeadState, each with its own clip on the
		/// fail controller.
		/// </summary>
		public const int PLAYER_ANIM_DEAD_1 = 0;

		public const int PLAYER_ANIM_DEAD_2 = 1;

		public const int PLAYER_ANIM_DEAD_3 = 2;

		/// <summary>
		/// Direction codes shared by m_eControlState, m_eLastMove, m_eNextMove and the entries
		/// written to m_iMovesList; STOP means no move in progress.
		/// </summary>
		public const byte PLAYER_CTRL_STATE_MOVE_LEFT = 0;

		public const byte PLAYER_CTRL_STATE_MOVE_RIGHT = 1;

		public const byte PLAYER_CTRL_STATE_MOVE_UP = 2;

		public const byte PLAYER_CTRL_STATE_MOVE_DOWN = 3;

		public const byte PLAYER_CTRL_STATE_STOP = 4;

		public enum eDirection
		{
			DIRECTION_RIGHT = 0,
			DIRECTION_LEFT = 1,
			DIRECTION_DOWN = 2,
			DIRECTION_UP = 3,
			DIRECTION_COUNT = 4,
		};

		/// <summary>
		/// Values for m_eAnimState and m_eNextAnim; InitAnimState maps each one, with a direction,
		/// to a clip id.
		/// </summary>
		public const sbyte PLAYER_ANIM_NONE = -1;

		public const sbyte PLAYER_ANIM_IDLE_1 = 0;

		public const sbyte PLAYER_ANIM_IDLE_2_1 = 1;

		public const sbyte PLAYER_ANIM_IDLE_2_2 = 2;

		public const sbyte PLAYER_ANIM_IDLE_3_1 = 3;

		public const sbyte PLAYER_ANIM_IDLE_3_2 = 4;

		public const sbyte PLAYER_ANIM_HOP_START = 5;

		public const sbyte PLAYER_ANIM_HOP_AIR = 6;

		public const sbyte PLAYER_ANIM_HOP_END = 7;

		public const sbyte PLAYER_ANIM_JUMP_START = 8;

		public const sbyte PLAYER_ANIM_JUMP_AIR = 9;

		public const sbyte PLAYER_ANIM_JUMP_END = 10;

		public const sbyte PLAYER_ANIM_DEFEAT = 11;

		public const sbyte PLAYER_ANIM_VICTORY = 12;

		public const sbyte PLAYER_ANIM_INVALID = 13;

		/// <summary>
		/// Values for m_eTouchState. A move sets BEGAN and landing sets END, and every Go* method
		/// refuses to start unless it is END.
		/// </summary>
		public const int PLAYER_TOUCH_TIME_BEGAN = 0;

		public const int PLAYER_TOUCH_TIME_END = 1;

		public const int PLAYER_TOUCH_TIME_COUNT = 2;

		public const int PLAYER_MOVE_COUNT = 4;

		public const float PLAYER_HEIGHT = 40f;

		/// <summary>
		/// Per-mode multipliers for the height of the jump arc in UpdateScreenPos; a larger factor
		/// gives a higher arc.
		/// </summary>
		public const float PLAYER_HARD_HEIGHT_FACTOR = 0.025f;

		public const float PLAYER_MEDIUM_HEIGHT_FACTOR = 0.02f;

		public const float PLAYER_EASY_HEIGHT_FACTOR = 0.014285714f;

		/// <summary>
		/// Thresholds on m_iAnimTime, counted from entering PLAYER_ANIM_IDLE_1, for stepping to the
		/// second and third idle clips.
		/// </summary>
		public const int PLAYER_IDLE_1_TIME = 7000;

		public const int PLAYER_IDLE_2_TIME = 15000;

		/// <summary>
		/// How long the second loss sub-step is held before the third clip starts, in m_iAnimTime
		/// units.
		/// </summary>
		public const int PLAYER_DEAD_SHADOW_TIME = 2000;

		public float PLAYER_MOVE = itlConstants.GAME_CONVERT_FRAME_TO_TIME(120f);

		/// <summary>
		/// Per-mode speed multipliers used by SetMoveDistance; easy is 1.75× and medium 1.25× the
		/// hard value, so easier modes cover ground faster.
		/// </summary>
		public float PLAYER_HARD_MOVE_FACTOR = itlConstants.GAME_CONVERT_FRAME_TO_TIME(120f) * 1f;

		public float PLAYER_MEDIUM_MOVE_FACTOR = itlConstants.GAME_CONVERT_FRAME_TO_TIME(120f) * 1.25f;

		public float PLAYER_EASY_MOVE_FACTOR = itlConstants.GAME_CONVERT_FRAME_TO_TIME(120f) * 1.75f;

		/// <summary>
		/// Count of completed moves; it is also the next index written in m_iMovesList.
		/// </summary>
		public int m_iTilesJumped;

		/// <summary>
		/// Direction code of each completed move, in order, filled by UpdateControlState.
		/// </summary>
		public byte[] m_iMovesList;

		/// <summary>
		/// Ellipse rim in unit size (y squashed to 0.8), scaled and placed by RenderShadow each
		/// frame.
		/// </summary>
		private Vector2[] m_vCircle = new Vector2[SEGMENTS_SHADOW];

		private VertexPositionColor[] m_vCircleRender = new VertexPositionColor[SEGMENTS_SHADOW_VERTS];

		/// <summary>
		/// Direction of the move in progress, or STOP when idle.
		/// </summary>
		public byte m_eControlState;

		/// <summary>
		/// Animation requested for this frame; UpdateAnimation passes it to SetAnimState at the end
		/// of every Update.
		/// </summary>
		private sbyte m_eNextAnim;

		private byte m_eTouchState;

		/// <summary>
		/// Horizontal clips are shared by both directions, so this flips them when the relevant
		/// move is to the right.
		/// </summary>
		private bool m_bFlipRight;

		private Color m_shadowColour;

		/// <summary>
		/// Distance subtracted from m_fMoveDistance on every Update during a move, in the units of
		/// m_vGridSize.
		/// </summary>
		private float m_fMoveSpeed;

		/// <summary>
		/// Distance still to cover in the current move. A negative value tells UpdateControlState
		/// the move has just ended; Init seeds -1 so its SetMoveDistance(0) is not skipped.
		/// </summary>
		private float m_fMoveDistance;

		/// <summary>
		/// Half of the full move distance, the centre of the parabolic hop in UpdateScreenPos.
		/// </summary>
		private float m_fMoveTotalHalf;

		private itlAnimationController m_pMainAnimController;

		private itlAnimationControllerData m_pMainAnimControllerData;

		private itlAnimationController m_pFailAnimController;

		private itlAnimationControllerData m_pFailAnimControllerData;

		private itlAnimationController m_pSuccessAnimController;

		private itlAnimationControllerData m_pSuccessAnimControllerData;

		private int m_iAnimDeadState;

		/// <summary>
		/// Timer grown by GAME_ELAPSED_TIME each Update. Entering IDLE_1 and entering the second
		/// loss sub-step reset it, so the idle and loss steps share it.
		/// </summary>
		private int m_iAnimTime;

		private itrUIObjectImage m_pImage;

		private elvevioMatrix2 m_matTransform = new elvevioMatrix2();

		/// <summary>
		/// A move asked for while another was running; Update retries it once the player has
		/// stopped.
		/// </summary>
		private byte m_eNextMove;

		/// <summary>
		/// Direction of the last finished move. It forbids reversing straight back and picks the
		/// facing of idle, landing and invalid clips.
		/// </summary>
		private byte m_eLastMove;

		/// <summary>
		/// Destination grid cell, written only when GetNextTile finds a tile.
		/// </summary>
		private Vector2 m_vNextTile;

		/// <summary>
		/// Ground point under the sprite, left off the jump arc so the shadow stays on the floor
		/// while the sprite rises.
		/// </summary>
		private Vector2 m_vShadow;

		/// <summary>
		/// Private, so instances come only from createInstance.
		/// </summary>
		private escPlayer()
		{
		}

		public static escPlayer createInstance()
		{
			escPlayer pInstance = new escPlayer();
			if (pInstance == null)
			{
				return null;
			}
			pInstance.m_vPos = Vector2.Zero;
			pInstance.m_vOffset = new Vector2(PLAYER_OFFSET_X, PLAYER_OFFSET_Y);
			float fAngle = 0f;
			// Sixteen steps of pi/8 cover the full circle. Index 16 is then set equal to index 0
			// so the last segment closes the ring.
			for (int i = 0; i < SEGMENTS_SHADOW - 1; i++)
			{
				Vector2 vPoint = new Vector2((float)Math.Cos(fAngle), (float)Math.Sin(fAngle) * 0.8f);
				pInstance.m_vCircle[i] = vPoint;
				fAngle += 0.3926991f;
			}
			pInstance.m_vCircle[SEGMENTS_SHADOW - 1] = pInstance.m_vCircle[0];
			for (int j = 0; j < SEGMENTS_SHADOW_VERTS; j++)
			{
				pInstance.m_vCircleRender[j] = default(VertexPositionColor);
			}
			return pInstance;
		}

		/// <summary>
		/// Resets every movement and animation field for a new board and parks the player in
		/// PLAYER_STATE_INACTIVE until InitAssets activates it.
		/// </summary>
		public override void Init(int x, int y)
		{
			base.Init(x, y);
			this.m_eNextMove = PLAYER_CTRL_STATE_STOP;
			this.m_eLastMove = PLAYER_CTRL_STATE_STOP;
			this.m_eControlState = PLAYER_CTRL_STATE_STOP;
			this.m_eLastAnimState = PLAYER_ANIM_NONE;
			this.m_eAnimState = PLAYER_ANIM_NONE;
			this.m_eState = PLAYER_STATE_IDLE;
			this.m_iTilesJumped = 0;
			this.m_eTouchState = PLAYER_TOUCH_TIME_END;
			this.m_eNextAnim = PLAYER_ANIM_NONE;
			// SetMoveDistance returns early when the value is unchanged. The -1 makes the
			// following SetMoveDistance(0) actually run and move m_vGridPos to (x, y).
			this.m_fMoveDistance = -1f;
			this.m_vNextTile.X = x;
			this.m_vNextTile.Y = y;
			// With a distance of 0 no tile is switched off, the speed becomes 0, and m_vGridPos
			// and the screen position snap to the start cell.
			this.SetMoveDistance(0);
			this.SetState(PLAYER_STATE_INACTIVE);
		}

		/// <summary>
		/// The character controller depends on the game mode, with the intro modes sharing the easy
		/// and medium sets. The win and loss overlay controllers are set up the same way for every
		/// mode.
		/// </summary>
		public override void InitAssets()
		{
			switch (EscapeGameManager.getInstance().getGameMode())
			{
			case EscapeGameManager.eGameMode.GAME_MODE_INTRO:
			case EscapeGameManager.eGameMode.GAME_MODE_EASY:
				this.m_pMainAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_CHARACTER_NORM2];
				break;
			case EscapeGameManager.eGameMode.GAME_MODE_INTRO_2:
			case EscapeGameManager.eGameMode.GAME_MODE_MEDIUM:
				this.m_pMainAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_CHARACTER_NORM1];
				break;
			case EscapeGameManager.eGameMode.GAME_MODE_HARD:
			default:
				this.m_pMainAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_CHARACTER_NORM];
				break;
			}
			// InitAnimState writes to m_pMainAnimControllerData, so it is fetched before any
			// animation state is set below.
			this.m_pMainAnimControllerData = this.m_pMainAnimController.ControllerData(0f);
			this.SetAnimState(PLAYER_ANIM_IDLE_1);
			this.m_eNextAnim = PLAYER_ANIM_IDLE_1;
			this.m_pFailAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_DEFEAT_RAIN];
			this.m_pFailAnimControllerData = this.m_pFailAnimController.ControllerData(0f);
			this.m_pFailAnimControllerData.SetActiveAnimation(AnimationConstants.ANI_ANIMID(768));
			this.m_pSuccessAnimController = EngineManager.Instance.GetPhysicsLibrary().ListOfAnimationControllers[AnimControllerConstants.ANIMCONTROLLER_VICTORY_BIRDS];
			this.m_pSuccessAnimControllerData = this.m_pSuccessAnimController.ControllerData(0f);
			this.m_pSuccessAnimControllerData.SetActiveAnimation(AnimationConstants.ANI_ANIMID(1792));
			// Only a player still inactive from Init is switched to idle here; a dead state is
			// left untouched.
			if (PLAYER_STATE_INACTIVE == this.GetState())
			{
				this.SetState(PLAYER_STATE_IDLE);
			}
			base.InitAssets();
		}

		/// <summary>
		/// Any win or loss overlay is drawn first, so the character drawn afterwards always appears
		/// on top of it. All three use scale 15 and a rotation of pi.
		/// </summary>
		public override void Render(BasicEffect pEffect)
		{
			Vector2 vDrawPos = this.m_vPos + this.m_vOffset;
			switch (this.GetState())
			{
			case PLAYER_STATE_DEAD_WIN:
				this.m_pSuccessAnimController.setScale(15f);
				this.m_pSuccessAnimController.Render(false, vDrawPos, MathHelper.Pi, 1f, 1f, 1f, ref this.m_pSuccessAnimControllerData, 1f);
				break;
			case PLAYER_STATE_DEAD_LOSS:
				this.m_pFailAnimController.setScale(15f);
				this.m_pFailAnimController.Render(false, vDrawPos, MathHelper.Pi, 1f, 1f, 1f, ref this.m_pFailAnimControllerData, 1f);
				break;
			}
			this.m_pMainAnimController.setScale(15f);
			this.m_pMainAnimController.Render(this.m_bFlipRight, vDrawPos, MathHelper.Pi, 1f, 1f, 1f, ref this.m_pMainAnimControllerData, 1f);
		}

		/// <summary>
		/// Each frame runs movement first, then the position from the updated distance, then the
		/// animation choice based on both.
		/// </summary>
		public override void Update(float fTimeElapsed)
		{
			// A queued move is tried only when no move is in progress. The queue is cleared
			// whether or not the retry succeeds, so a blocked move is dropped after one retry.
			if (PLAYER_CTRL_STATE_STOP == this.m_eControlState)
			{
				switch (this.m_eNextMove)
				{
				case PLAYER_CTRL_STATE_MOVE_LEFT:
					this.GoLeft();
					break;
				case PLAYER_CTRL_STATE_MOVE_RIGHT:
					this.GoRight();
					break;
				case PLAYER_CTRL_STATE_MOVE_UP:
					this.GoUp();
					break;
				case PLAYER_CTRL_STATE_MOVE_DOWN:
					this.GoDown();
					break;
				}
				this.m_eNextMove = PLAYER_CTRL_STATE_STOP;
			}
			this.UpdateControlState();
			base.Update(fTimeElapsed);
			this.UpdateScreenPos();
			// Before InitAssets there are no controllers yet, so the animation steps are skipped.
			if (this.m_pMainAnimControllerData == null)
			{
				return;
			}
			this.UpdateAnimationState();
			this.UpdateAnimation();
			this.m_pMainAnimController.Update(ref this.m_pMainAnimControllerData, itlConstants.GAME_ELAPSED_TIME, false);
			this.m_iAnimTime += itlConstants.GAME_ELAPSED_TIME;
			switch (this.GetState())
			{
			case PLAYER_STATE_DEAD_WIN:
				this.m_pSuccessAnimController.Update(ref this.m_pSuccessAnimControllerData, itlConstants.GAME_ELAPSED_TIME, false);
				return;
			case PLAYER_STATE_DEAD_LOSS:
				this.m_pFailAnimController.Update(ref this.m_pFailAnimControllerData, itlConstants.GAME_ELAPSED_TIME, false);
				return;
			}
		}

		/// <summary>
		/// All four touch overrides are empty, so touches sent to this object never start a move by
		/// themselves.
		/// </summary>
		public override void HandleInputBegan(TouchCollection touches, ref bool bValid)
		{
		}

		public override void HandleInputMove(TouchCollection touches)
		{
		}

		public override void HandleInputEnd(TouchCollection touches)
		{
		}

		public override void HandleInputPersist(TouchCollection touches, ref bool bValid)
		{
		}

		/// <summary>
		/// Acts only in GAME_STATE_PLAY. When GoLeft cannot start right away, for example mid-move,
		/// the direction is queued for Update to replay. It returns false in every case.
		/// </summary>
		public static bool MoveLeft()
		{
			if (EscapeGameManager.getInstance().getGameState() == EscapeGameManager.eGameState.GAME_STATE_PLAY && !EscapeGameManager.getInstance().getPlayer().GoLeft())
			{
				EscapeGameManager.getInstance().getPlayer().m_eNextMove = PLAYER_CTRL_STATE_MOVE_LEFT;
			}
			return false;
		}

		public static bool MoveRight()
		{
			if (EscapeGameManager.getInstance().getGameState() == EscapeGameManager.eGameState.GAME_STATE_PLAY && !EscapeGameManager.getInstance().getPlayer().GoRight())
			{
				EscapeGameManager.getInstance().getPlayer().m_eNextMove = PLAYER_CTRL_STATE_MOVE_RIGHT;
			}
			return false;
		}

		public static bool MoveDown()
		{
			if (EscapeGameManager.getInstance().getGameState() == EscapeGameManager.eGameState.GAME_STATE_PLAY && !EscapeGameManager.getInstance().getPlayer().GoDown())
			{
				EscapeGameManager.getInstance().getPlayer().m_eNextMove = PLAYER_CTRL_STATE_MOVE_DOWN;
			}
			return false;
		}

		public static bool MoveUp()
		{
			if (EscapeGameManager.getInstance().getGameState() == EscapeGameManager.eGameState.GAME_STATE_PLAY && !EscapeGameManager.getInstance().getPlayer().GoUp())
			{
				EscapeGameManager.getInstance().getPlayer().m_eNextMove = PLAYER_CTRL_STATE_MOVE_UP;
			}
			return false;
		}

		/// <summary>
		/// A move starts only if the last one has landed (touch END and control STOP) and is not a
		/// straight reversal of the previous move. Any refusal, including no tile in that
		/// direction, requests the invalid animation and returns false.
		/// </summary>
		public bool GoLeft()
		{
			if (PLAYER_TOUCH_TIME_END == this.m_eTouchState && PLAYER_CTRL_STATE_STOP == this.m_eControlState && PLAYER_CTRL_STATE_MOVE_RIGHT != this.m_eLastMove)
			{
				// Writes the destination into m_vNextTile before SetMoveDistance reads it to move
				// m_vGridPos.
				int iDistance = this.GetNextTile(PLAYER_CTRL_STATE_MOVE_LEFT, ref this.m_vNextTile);
				if (iDistance > 0)
				{
					this.m_eTouchState = PLAYER_TOUCH_TIME_BEGAN;
					this.m_eControlState = PLAYER_CTRL_STATE_MOVE_LEFT;
					this.SetMoveDistance(iDistance);
					EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_JUMP);
					return true;
				}
			}
			// Reached also while a move is running. In that case CleanAnimState's check on
			// PLAYER_ANIM_INVALID decides what SetAnimState does with the request.
			this.m_eNextAnim = PLAYER_ANIM_INVALID;
			return false;
		}

		public bool GoRight()
		{
			if (PLAYER_TOUCH_TIME_END == this.m_eTouchState && PLAYER_CTRL_STATE_STOP == this.m_eControlState && this.m_eLastMove != PLAYER_CTRL_STATE_MOVE_LEFT)
			{
				int iDistance = this.GetNextTile(PLAYER_CTRL_STATE_MOVE_RIGHT, ref this.m_vNextTile);
				if (iDistance > 0)
				{
					this.m_eTouchState = PLAYER_TOUCH_TIME_BEGAN;
					this.m_eControlState = PLAYER_CTRL_STATE_MOVE_RIGHT;
					this.SetMoveDistance(iDistance);
					EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_JUMP);
					return true;
				}
			}
			this.m_eNextAnim = PLAYER_ANIM_INVALID;
			return false;
		}

		public bool GoDown()
		{
			if (PLAYER_TOUCH_TIME_END == this.m_eTouchState && PLAYER_CTRL_STATE_STOP == this.m_eControlState && PLAYER_CTRL_STATE_MOVE_UP != this.m_eLastMove)
			{
				int iDistance = this.GetNextTile(PLAYER_CTRL_STATE_MOVE_DOWN, ref this.m_vNextTile);
				if (iDistance > 0)
				{
					this.m_eTouchState = PLAYER_TOUCH_TIME_BEGAN;
					this.m_eControlState = PLAYER_CTRL_STATE_MOVE_DOWN;
					this.SetMoveDistance(iDistance);
					EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_JUMP);
					return true;
				}
			}
			this.m_eNextAnim = PLAYER_ANIM_INVALID;
			return false;
		}

		public bool GoUp()
		{
			if (PLAYER_TOUCH_TIME_END == this.m_eTouchState && PLAYER_CTRL_STATE_STOP == this.m_eControlState && PLAYER_CTRL_STATE_MOVE_DOWN != this.m_eLastMove)
			{
				int iDistance = this.GetNextTile(PLAYER_CTRL_STATE_MOVE_UP, ref this.m_vNextTile);
				if (iDistance > 0)
				{
					this.m_eTouchState = PLAYER_TOUCH_TIME_BEGAN;
					this.m_eControlState = PLAYER_CTRL_STATE_MOVE_UP;
					this.SetMoveDistance(iDistance);
					EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_JUMP);
					return true;
				}
			}
			this.m_eNextAnim = PLAYER_ANIM_INVALID;
			return false;
		}

		/// <summary>
		/// Draws a flattened ellipse under the player. Its size shrinks as the sprite rises above
		/// m_vShadow and is scaled down for harder modes, and its tint marks the defeat or victory
		/// state.
		/// </summary>
		public void RenderShadow()
		{
			Vector2 vDrawPos = this.m_vPos + this.m_vOffset;
			// At rest (height 0) the scale is 36 × 0.7 = 25.2. With the sprite 80 above the shadow
			// it is (36 − 5) × 0.7 = 21.7, and hard mode then multiplies by 0.6.
			float fScale = (36f - (this.m_vShadow.Y - vDrawPos.Y) * 0.0625f) * 0.7f;
			switch (EscapeGameManager.getInstance().getGameMode())
			{
			case EscapeGameManager.eGameMode.GAME_MODE_INTRO:
			case EscapeGameManager.eGameMode.GAME_MODE_EASY:
				fScale *= 1f;
				break;
			case EscapeGameManager.eGameMode.GAME_MODE_INTRO_2:
			case EscapeGameManager.eGameMode.GAME_MODE_MEDIUM:
				fScale *= 0.8f;
				break;
			case EscapeGameManager.eGameMode.GAME_MODE_HARD:
			default:
				fScale *= 0.6f;
				break;
			}
			if (this.m_eAnimState != PLAYER_ANIM_DEFEAT)
			{
				if (this.m_eAnimState != PLAYER_ANIM_VICTORY)
				{
					this.m_shadowColour.R = 150;
					this.m_shadowColour.G = 150;
					this.m_shadowColour.B = 150;
					this.m_shadowColour.A = 255;
				}
				else
				{
					this.m_shadowColour.R = 0;
					this.m_shadowColour.G = 124;
					this.m_shadowColour.B = 206;
					this.m_shadowColour.A = 255;
				}
			}
			else
			{
				this.m_shadowColour.R = 192;
				this.m_shadowColour.G = 0;
				this.m_shadowColour.B = 0;
				this.m_shadowColour.A = 255;
			}
			this.m_matTransform.Identity();
			this.m_matTransform.Scale(fScale, fScale);
			this.m_matTransform.Transform(this.m_vShadow.X, this.m_vShadow.Y);
			int iVertex = 0;
			// Builds a triangle fan by hand: the centre sits directly at m_vShadow, and the rim
			// points i+1 and i pass through m_matTransform in that winding order.
			for (int i = 0; i < SEGMENTS_SHADOW - 1; i++)
			{
				this.m_vCircleRender[iVertex].Position.X = this.m_vShadow.X;
				this.m_vCircleRender[iVertex].Position.Y = this.m_vShadow.Y;
				iVertex++;
				Vector2 vPoint = this.m_matTransform.Mult(this.m_vCircle[i + 1]);
				this.m_vCircleRender[iVertex].Position.X = vPoint.X;
				this.m_vCircleRender[iVertex].Position.Y = vPoint.Y;
				iVertex++;
				vPoint = this.m_matTransform.Mult(this.m_vCircle[i]);
				this.m_vCircleRender[iVertex].Position.X = vPoint.X;
				this.m_vCircleRender[iVertex].Position.Y = vPoint.Y;
				iVertex++;
			}
			this.DrawPolygon(this.m_vCircleRender, SEGMENTS_SHADOW, this.m_shadowColour);
		}

		/// <summary>
		/// When a death state is entered, restarts the matching overlay clip from its first
		/// animation and, for a loss, rewinds the three-step sequence. It returns false for the
		/// idle and inactive states.
		/// </summary>
		protected override bool InitState()
		{
			byte state = this.GetState();
			if (state != PLAYER_STATE_DEAD_WIN)
			{
				if (state != PLAYER_STATE_DEAD_LOSS)
				{
					return false;
				}
				this.m_iAnimDeadState = PLAYER_ANIM_DEAD_1;
				this.m_pFailAnimControllerData.SetActiveAnimation(AnimationConstants.ANI_ANIMID(768));
			}
			else
			{
				this.m_pSuccessAnimControllerData.SetActiveAnimation(AnimationConstants.ANI_ANIMID(1792));
			}
			return true;
		}

		/// <summary>
		/// Maps the animation state plus a direction to a clip id. Down uses ids 1–12, left and
		/// right share 13–24 with m_bFlipRight set for right, up and STOP use 25–36, defeat is 0
		/// and victory is 37.
		/// </summary>
		protected override bool InitAnimState()
		{
			int iAnim = 0;
			switch (this.m_eAnimState)
			{
			case PLAYER_ANIM_IDLE_1:
				// Entering the first idle restarts the timer that UpdateAnimationState compares
				// with PLAYER_IDLE_1_TIME and PLAYER_IDLE_2_TIME.
				this.m_iAnimTime = 0;
				switch (this.m_eLastMove)
				{
				case PLAYER_CTRL_STATE_MOVE_LEFT:
				case PLAYER_CTRL_STATE_MOVE_RIGHT:
					iAnim = 16;
					break;
				case PLAYER_CTRL_STATE_MOVE_DOWN:
					iAnim = 4;
					break;
				case PLAYER_CTRL_STATE_MOVE_UP:
				default:
					iAnim = 28;
					break;
				}
				this.m_bFlipRight = (PLAYER_CTRL_STATE_MOVE_RIGHT == this.m_eLastMove);
				break;
			case PLAYER_ANIM_IDLE_2_1:
				switch (this.m_eLastMove)
				{
				case PLAYER_CTRL_STATE_MOVE_LEFT:
				case PLAYER_CTRL_STATE_MOVE_RIGHT:
					iAnim = 17;
					break;
				case PLAYER_CTRL_STATE_MOVE_DOWN:
					iAnim = 5;
					break;
				case PLAYER_CTRL_STATE_MOVE_UP:
				default:
					iAnim = 29;
					break;
				}
				this.m_bFlipRight = (PLAYER_CTRL_STATE_MOVE_RIGHT == this.m_eLastMove);
				break;
			case PLAYER_ANIM_IDLE_2_2:
				switch (this.m_eLastMove)
				{
				case PLAYER_CTRL_STATE_MOVE_LEFT:
				case PLAYER_CTRL_STATE_MOVE_RIGHT:
					iAnim = 18;
					break;
				case PLAYER_CTRL_STATE_MOVE_DOWN:
					iAnim = 6;
					break;
				case PLAYER_CTRL_STATE_MOVE_UP:
				default:
					iAnim = 30;
					break;
				}
				this.m_bFlipRight = (PLAYER_CTRL_STATE_MOVE_RIGHT == this.m_eLastMove);
				break;
			case PLAYER_ANIM_IDLE_3_1:
				switch (this.m_eLastMove)
				{
				case PLAYER_CTRL_STATE_MOVE_LEFT:
				case PLAYER_CTRL_STATE_MOVE_RIGHT:
					iAnim = 19;
					break;
				case PLAYER_CTRL_STATE_MOVE_DOWN:
					iAnim = 7;
					break;
				case PLAYER_CTRL_STATE_MOVE_UP:
				default:
					iAnim = 31;
					break;
				}
				this.m_bFlipRight = (PLAYER_CTRL_STATE_MOVE_RIGHT == this.m_eLastMove);
				break;
			case PLAYER_ANIM_IDLE_3_2:
				switch (this.m_eLastMove)
				{
				case PLAYER_CTRL_STATE_MOVE_LEFT:
				case PLAYER_CTRL_STATE_MOVE_RIGHT:
					iAnim = 20;
					break;
				case PLAYER_CTRL_STATE_MOVE_DOWN:
					iAnim = 8;
					break;
				case PLAYER_CTRL_STATE_MOVE_UP:
				default:
					iAnim = 32;
					break;
				}
				this.m_bFlipRight = (PLAYER_CTRL_STATE_MOVE_RIGHT == this.m_eLastMove);
				break;
			case PLAYER_ANIM_HOP_START:
				// Start and in-air clips follow m_eControlState, the move in progress, while idle,
				// landing and invalid clips follow m_eLastMove, the move just finished.
				switch (this.m_eControlState)
				{
				case PLAYER_CTRL_STATE_MOVE_LEFT:
				case PLAYER_CTRL_STATE_MOVE_RIGHT:
					iAnim = 13;
					break;
				case PLAYER_CTRL_STATE_MOVE_DOWN:
					iAnim = 1;
					break;
				case PLAYER_CTRL_STATE_MOVE_UP:
				default:
					iAnim = 25;
					break;
				}
				this.m_bFlipRight = (PLAYER_CTRL_STATE_MOVE_RIGHT == this.m_eControlState);
				break;
			case PLAYER_ANIM_HOP_AIR:
				switch (this.m_eControlState)
				{
				case PLAYER_CTRL_STATE_MOVE_LEFT:
				case PLAYER_CTRL_STATE_MOVE_RIGHT:
					iAnim = 15;
					break;
				case PLAYER_CTRL_STATE_MOVE_DOWN:
					iAnim = 3;
					break;
				case PLAYER_CTRL_STATE_MOVE_UP:
				default:
					iAnim = 27;
					break;
				}
				this.m_bFlipRight = (PLAYER_CTRL_STATE_MOVE_RIGHT == this.m_eControlState);
				break;
			case PLAYER_ANIM_HOP_END:
				switch (this.m_eLastMove)
				{
				case PLAYER_CTRL_STATE_MOVE_LEFT:
				case PLAYER_CTRL_STATE_MOVE_RIGHT:
					iAnim = 14;
					break;
				case PLAYER_CTRL_STATE_MOVE_DOWN:
					iAnim = 2;
					break;
				case PLAYER_CTRL_STATE_MOVE_UP:
				default:
					iAnim = 26;
					break;
				}
				this.m_bFlipRight = (PLAYER_CTRL_STATE_MOVE_RIGHT == this.m_eLastMove);
				break;
			case PLAYER_ANIM_JUMP_START:
				switch (this.m_eControlState)
				{
				case PLAYER_CTRL_STATE_MOVE_LEFT:
				case PLAYER_CTRL_STATE_MOVE_RIGHT:
					iAnim = 22;
					break;
				case PLAYER_CTRL_STATE_MOVE_DOWN:
					iAnim = 10;
					break;
				case PLAYER_CTRL_STATE_MOVE_UP:
				default:
					iAnim = 34;
					break;
				}
				this.m_bFlipRight = (PLAYER_CTRL_STATE_MOVE_RIGHT == this.m_eControlState);
				break;
			case PLAYER_ANIM_JUMP_AIR:
				switch (this.m_eControlState)
				{
				case PLAYER_CTRL_STATE_MOVE_LEFT:
				case PLAYER_CTRL_STATE_MOVE_RIGHT:
					iAnim = 24;
					break;
				case PLAYER_CTRL_STATE_MOVE_DOWN:
					iAnim = 12;
					break;
				default:
					iAnim = 36;
					break;
				}
				this.m_bFlipRight = (PLAYER_CTRL_STATE_MOVE_RIGHT == this.m_eControlState);
				break;
			case PLAYER_ANIM_JUMP_END:
				switch (this.m_eLastMove)
				{
				case PLAYER_CTRL_STATE_MOVE_LEFT:
				case PLAYER_CTRL_STATE_MOVE_RIGHT:
					iAnim = 23;
					break;
				case PLAYER_CTRL_STATE_MOVE_DOWN:
					iAnim = 11;
					break;
				default:
					iAnim = 35;
					break;
				}
				this.m_bFlipRight = (PLAYER_CTRL_STATE_MOVE_RIGHT == this.m_eLastMove);
				break;
			case PLAYER_ANIM_DEFEAT:
				EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_FAIL);
				iAnim = 0;
				break;
			case PLAYER_ANIM_VICTORY:
				EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_SUCCESS);
				iAnim = 37;
				break;
			case PLAYER_ANIM_INVALID:
				switch (this.m_eLastMove)
				{
				case PLAYER_CTRL_STATE_MOVE_LEFT:
				case PLAYER_CTRL_STATE_MOVE_RIGHT:
					iAnim = 21;
					break;
				case PLAYER_CTRL_STATE_MOVE_DOWN:
					iAnim = 9;
					break;
				default:
					iAnim = 33;
					break;
				}
				this.m_bFlipRight = (PLAYER_CTRL_STATE_MOVE_RIGHT == this.m_eLastMove);
				break;
			// PLAYER_ANIM_NONE and unknown values leave the current clip in place and return
			// false.
			default:
				return false;
			}
			this.m_pMainAnimControllerData.SetActiveAnimation(AnimationConstants.ANI_ANIMID(iAnim));
			return base.InitAnimState();
		}

		/// <summary>
		/// For PLAYER_ANIM_INVALID the answer depends only on the current state: true over any of
		/// the five idle clips, false over hop, jump, defeat, victory or the invalid clip itself.
		/// Other requests go to the base.
		/// </summary>
		protected override bool CleanAnimState(sbyte eNewState)
		{
			if (eNewState == PLAYER_ANIM_INVALID)
			{
				switch (this.m_eAnimState)
				{
				case PLAYER_ANIM_IDLE_1:
				case PLAYER_ANIM_IDLE_2_1:
				case PLAYER_ANIM_IDLE_2_2:
				case PLAYER_ANIM_IDLE_3_1:
				case PLAYER_ANIM_IDLE_3_2:
					return true;
				}
				return false;
			}
			return base.CleanAnimState(eNewState);
		}

		/// <summary>
		/// Turns texturing off on the HUD effect for the flat-coloured fan, paints every vertex
		/// with one colour, draws primitiveCount triangles from the list, then sets texturing back
		/// on.
		/// </summary>
		protected void DrawPolygon(VertexPositionColor[] vertices, int primitiveCount, Color color)
		{
			BasicEffect hudEffect = MainApp.getInstance.getHudEffect;
			hudEffect.TextureEnabled = false;
			hudEffect.CurrentTechnique.Passes[0].Apply();
			for (int i = 0; i < vertices.Length; i++)
			{
				vertices[i].Color = color;
			}
			MainApp.graphics.GraphicsDevice.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.TriangleList, vertices, 0, primitiveCount);
			hudEffect.TextureEnabled = true;
		}

		/// <summary>
		/// Starts a move of iMove units: the departed tile is switched off, m_vGridPos jumps to
		/// m_vNextTile, and the speed and arc are set up for the frames that follow. A call with 0
		/// just snaps to m_vNextTile.
		/// </summary>
		protected void SetMoveDistance(int iMove)
		{
			if (this.m_fMoveDistance == iMove)
			{
				return;
			}
			if (iMove > 0)
			{
				// Only a real move switches off the tile being left, so landing and Init, which
				// pass 0, leave the current tile on.
				EscapeGameManager.getInstance().getGrid((int)this.m_vGridPos.X, (int)this.m_vGridPos.Y).SetState(escTile.TILE_STATE_OFF);
				EscapeGameManager.getInstance().getGrid((int)this.m_vGridPos.X, (int)this.m_vGridPos.Y).SetAnimState(escTile.TILE_ANIM_JUMP_OFF);
			}
			escRipple.setPos(this.m_vGridPos, this.m_vNextTile);
			this.m_vGridPos.X = this.m_vNextTile.X;
			this.m_vGridPos.Y = this.m_vNextTile.Y;
			this.UpdateScreenToGridPos();
			this.m_fMoveDistance = iMove;
			this.m_fMoveTotalHalf = iMove * 0.5f;
			switch (EscapeGameManager.getInstance().getGameMode())
			{
			case EscapeGameManager.eGameMode.GAME_MODE_INTRO:
			case EscapeGameManager.eGameMode.GAME_MODE_EASY:
				// The speed grows with the square root of the move length in tiles, using the X
				// grid size for every direction. With m_vGridSize.X = 80, a 3-tile move (240)
				// moves √3 ≈ 1.73 × the factor per Update, so it takes about √3 times as many
				// Updates as a 1-tile move, not three times as many.
				this.m_fMoveSpeed = (float)Math.Sqrt(iMove / this.m_vGridSize.X) * this.PLAYER_EASY_MOVE_FACTOR;
				break;
			case EscapeGameManager.eGameMode.GAME_MODE_INTRO_2:
			case EscapeGameManager.eGameMode.GAME_MODE_MEDIUM:
				this.m_fMoveSpeed = (float)Math.Sqrt(iMove / this.m_vGridSize.X) * this.PLAYER_MEDIUM_MOVE_FACTOR;
				break;
			case EscapeGameManager.eGameMode.GAME_MODE_HARD:
			default:
				this.m_fMoveSpeed = (float)Math.Sqrt(iMove / this.m_vGridSize.X) * this.PLAYER_HARD_MOVE_FACTOR;
				break;
			}
			// At landing this value is overridden by the win or loss outcome when there is one,
			// and otherwise by UpdateAnimationState.
			this.m_eNextAnim = PLAYER_ANIM_JUMP_START;
		}

		/// <summary>
		/// Same scan as the overload below, without reporting the cell; UpdateControlState uses it
		/// to test whether any move is still possible.
		/// </summary>
		protected int GetNextTile(byte iMoveDirection)
		{
			switch (iMoveDirection)
			{
			case PLAYER_CTRL_STATE_MOVE_LEFT:
			{
				for (int i = (int)this.m_vGridPos.X - 1; i >= 0; i--)
				{
					escTile pTile = EscapeGameManager.getInstance().getGrid(i, (int)this.m_vGridPos.Y);
					if (escTile.TILE_STATE_ON == pTile.GetState())
					{
						return (int)(this.m_vGridPos.X - i) * (int)this.m_vGridSize.X;
					}
				}
				break;
			}
			case PLAYER_CTRL_STATE_MOVE_RIGHT:
			{
				int i;
				for (i = (int)this.m_vGridPos.X + 1; i < (int)EscapeGameManager.eGridParams.PARAM_GRID_NUM_WIDE; i++)
				{
					escTile pTile = EscapeGameManager.getInstance().getGrid(i, (int)this.m_vGridPos.Y);
					if (escTile.TILE_STATE_ON == pTile.GetState())
					{
						return (i - (int)this.m_vGridPos.X) * (int)this.m_vGridSize.X;
					}
				}
				break;
			}
			case PLAYER_CTRL_STATE_MOVE_UP:
			{
				for (int i = (int)this.m_vGridPos.Y - 1; i >= 0; i--)
				{
					escTile pTile = EscapeGameManager.getInstance().getGrid((int)this.m_vGridPos.X, i);
					if (escTile.TILE_STATE_ON == pTile.GetState())
					{
						return (int)(this.m_vGridPos.Y - i) * (int)this.m_vGridSize.Y;
					}
				}
				break;
			}
			case PLAYER_CTRL_STATE_MOVE_DOWN:
			{
				int i;
				for (i = (int)this.m_vGridPos.Y + 1; i < (int)EscapeGameManager.eGridParams.PARAM_GRID_NUM_HIGH; i++)
				{
					escTile pTile = EscapeGameManager.getInstance().getGrid((int)this.m_vGridPos.X, i);
					if (escTile.TILE_STATE_ON == pTile.GetState())
					{
						return (i - (int)this.m_vGridPos.Y) * (int)this.m_vGridSize.Y;
					}
				}
				break;
			}
			}
			return 0;
		}

		/// <summary>
		/// Walks outward from the cell next to the player, skipping tiles that are off, and stops
		/// at the first tile that is on. It returns the gap in cells times the grid size for that
		/// axis, or 0 if the edge is reached first. For example, from X = 5 with cells 4 and 3 off
		/// and 2 on, it returns 3 × m_vGridSize.X and sets vNextTile to (2, Y).
		/// </summary>
		protected int GetNextTile(byte iMoveDirection, ref Vector2 vNextTile)
		{
			switch (iMoveDirection)
			{
			case PLAYER_CTRL_STATE_MOVE_LEFT:
			{
				for (int i = (int)this.m_vGridPos.X - 1; i >= 0; i--)
				{
					escTile pTile = EscapeGameManager.getInstance().getGrid(i, (int)this.m_vGridPos.Y);
					if (escTile.TILE_STATE_ON == pTile.GetState())
					{
						vNextTile.X = i;
						vNextTile.Y = this.m_vGridPos.Y;
						return (int)(this.m_vGridPos.X - i) * (int)this.m_vGridSize.X;
					}
				}
				break;
			}
			case PLAYER_CTRL_STATE_MOVE_RIGHT:
			{
				int i;
				for (i = (int)this.m_vGridPos.X + 1; i < (int)EscapeGameManager.eGridParams.PARAM_GRID_NUM_WIDE; i++)
				{
					escTile pTile = EscapeGameManager.getInstance().getGrid(i, (int)this.m_vGridPos.Y);
					if (escTile.TILE_STATE_ON == pTile.GetState())
					{
						vNextTile.X = i;
						vNextTile.Y = this.m_vGridPos.Y;
						return (i - (int)this.m_vGridPos.X) * (int)this.m_vGridSize.X;
					}
				}
				break;
			}
			case PLAYER_CTRL_STATE_MOVE_UP:
			{
				for (int i = (int)this.m_vGridPos.Y - 1; i >= 0; i--)
				{
					escTile pTile = EscapeGameManager.getInstance().getGrid((int)this.m_vGridPos.X, i);
					if (escTile.TILE_STATE_ON == pTile.GetState())
					{
						vNextTile.X = this.m_vGridPos.X;
						vNextTile.Y = i;
						return (int)(this.m_vGridPos.Y - i) * (int)this.m_vGridSize.Y;
					}
				}
				break;
			}
			case PLAYER_CTRL_STATE_MOVE_DOWN:
			{
				int i;
				for (i = (int)this.m_vGridPos.Y + 1; i < (int)EscapeGameManager.eGridParams.PARAM_GRID_NUM_HIGH; i++)
				{
					escTile pTile = EscapeGameManager.getInstance().getGrid((int)this.m_vGridPos.X, i);
					if (escTile.TILE_STATE_ON == pTile.GetState())
					{
						vNextTile.X = this.m_vGridPos.X;
						vNextTile.Y = i;
						return (i - (int)this.m_vGridPos.Y) * (int)this.m_vGridSize.Y;
					}
				}
				break;
			}
			}
			return 0;
		}

		/// <summary>
		/// While a move runs, it counts m_fMoveDistance down by one speed step per Update. Once the
		/// value has gone below zero the move has ended, and the landing is resolved here in the
		/// same frame.
		/// </summary>
		protected void UpdateControlState()
		{
			if (this.m_fMoveDistance < 0f)
			{
				// Clears the negative remainder and zeroes the speed. m_vNextTile already equals
				// m_vGridPos, so the position does not change.
				this.SetMoveDistance(0);
				this.m_iMovesList[this.m_iTilesJumped] = this.m_eControlState;
				this.m_iTilesJumped++;
				this.m_eLastMove = this.m_eControlState;
				EscapeGameManager.getInstance().getGrid((int)this.m_vGridPos.X, (int)this.m_vGridPos.Y).SetAnimState(escTile.TILE_ANIM_LAND_ON);
				// Win once getTilesLeft() reports 1 or fewer; this check runs before the loss
				// test, so a last landing never counts as stuck.
				if (1 >= EscapeGameManager.getInstance().getTilesLeft())
				{
					this.m_eNextAnim = PLAYER_ANIM_VICTORY;
					this.SetState(PLAYER_STATE_DEAD_WIN);
				}
				else if (this.m_eLastMove == PLAYER_CTRL_STATE_MOVE_LEFT || this.GetNextTile(PLAYER_CTRL_STATE_MOVE_RIGHT) == 0)
				{
					if (PLAYER_CTRL_STATE_MOVE_RIGHT == this.m_eLastMove || this.GetNextTile(PLAYER_CTRL_STATE_MOVE_LEFT) == 0)
					{
						if (PLAYER_CTRL_STATE_MOVE_UP == this.m_eLastMove || this.GetNextTile(PLAYER_CTRL_STATE_MOVE_DOWN) == 0)
						{
							if (PLAYER_CTRL_STATE_MOVE_DOWN == this.m_eLastMove || this.GetNextTile(PLAYER_CTRL_STATE_MOVE_UP) == 0)
							{
								this.m_eNextAnim = PLAYER_ANIM_DEFEAT;
								this.SetState(PLAYER_STATE_DEAD_LOSS);
							}
						}
					}
				}
				// Re-arms input; Go* methods need PLAYER_TOUCH_TIME_END and PLAYER_CTRL_STATE_STOP.
				this.m_eTouchState = PLAYER_TOUCH_TIME_END;
				this.m_eControlState = PLAYER_CTRL_STATE_STOP;
				return;
			}
			switch (this.m_eControlState)
			{
			case PLAYER_CTRL_STATE_MOVE_LEFT:
			case PLAYER_CTRL_STATE_MOVE_RIGHT:
			case PLAYER_CTRL_STATE_MOVE_UP:
			case PLAYER_CTRL_STATE_MOVE_DOWN:
				// Subtracted per Update, not scaled by elapsed time. The last step can overshoot
				// below zero, which is the landing signal above.
				this.m_fMoveDistance -= this.m_fMoveSpeed;
				return;
			case PLAYER_CTRL_STATE_STOP:
				this.m_fMoveDistance = 0f;
				break;
			default:
				return;
			}
		}

		/// <summary>
		/// Turns the control state and clip progress into the next requested animation;
		/// UpdateAnimation applies the result.
		/// </summary>
		protected void UpdateAnimationState()
		{
			switch (this.m_eControlState)
			{
			case PLAYER_CTRL_STATE_MOVE_LEFT:
			case PLAYER_CTRL_STATE_MOVE_RIGHT:
			case PLAYER_CTRL_STATE_MOVE_UP:
			case PLAYER_CTRL_STATE_MOVE_DOWN:
				switch (this.m_eAnimState)
				{
				case PLAYER_ANIM_HOP_START:
					if (!this.m_pMainAnimControllerData.DoneAnimation())
					{
						return;
					}
					this.m_eNextAnim = PLAYER_ANIM_HOP_AIR;
					return;
				case PLAYER_ANIM_JUMP_START:
					if (!this.m_pMainAnimControllerData.DoneAnimation())
					{
						return;
					}
					this.m_eNextAnim = PLAYER_ANIM_JUMP_AIR;
					return;
				case PLAYER_ANIM_HOP_AIR:
				case PLAYER_ANIM_JUMP_AIR:
					return;
				default:
					switch (this.m_eControlState)
					{
					case PLAYER_CTRL_STATE_MOVE_LEFT:
					case PLAYER_CTRL_STATE_MOVE_RIGHT:
						// A remaining distance of up to two cells uses the short hop, anything
						// longer the big jump. With a grid size of 80, a 2-cell move (160, already
						// reduced by one step) hops, while a 4-cell move (320) jumps.
						this.m_eNextAnim = ((this.m_fMoveDistance <= 2f * this.m_vGridSize.X) ? PLAYER_ANIM_HOP_START : PLAYER_ANIM_JUMP_START);
						return;
					case PLAYER_CTRL_STATE_MOVE_UP:
					case PLAYER_CTRL_STATE_MOVE_DOWN:
						this.m_eNextAnim = ((this.m_fMoveDistance <= 2f * this.m_vGridSize.Y) ? PLAYER_ANIM_HOP_START : PLAYER_ANIM_JUMP_START);
						return;
					}
					return;
				}
			case PLAYER_CTRL_STATE_STOP:
			{
				// While stopped, the idle chain runs IDLE_1, then IDLE_2_1 once the timer reaches
				// 7000, then IDLE_2_2 until the timer reaches 15000, then IDLE_3_1 and finally
				// IDLE_3_2, where it stays. Defeat and victory also stay put.
				switch (this.m_eNextAnim)
				{
				case PLAYER_ANIM_IDLE_1:
					if (PLAYER_IDLE_1_TIME > this.m_iAnimTime)
					{
						this.m_eNextAnim = PLAYER_ANIM_IDLE_1;
						return;
					}
					if (PLAYER_IDLE_2_TIME > this.m_iAnimTime)
					{
						this.m_eNextAnim = PLAYER_ANIM_IDLE_2_1;
					}
					return;
				case PLAYER_ANIM_IDLE_2_2:
					if (PLAYER_IDLE_2_TIME <= this.m_iAnimTime)
					{
						this.m_eNextAnim = PLAYER_ANIM_IDLE_3_1;
					}
					break;
				case PLAYER_ANIM_IDLE_3_2:
				case PLAYER_ANIM_DEFEAT:
				case PLAYER_ANIM_VICTORY:
					return;
				}
				switch (this.m_eAnimState)
				{
				case PLAYER_ANIM_IDLE_2_1:
					if (!this.m_pMainAnimControllerData.DoneAnimation())
					{
						return;
					}
					this.m_eNextAnim = PLAYER_ANIM_IDLE_2_2;
					return;
				case PLAYER_ANIM_IDLE_2_2:
				case PLAYER_ANIM_IDLE_3_2:
				case PLAYER_ANIM_HOP_START:
				case PLAYER_ANIM_JUMP_START:
				case PLAYER_ANIM_DEFEAT:
				case PLAYER_ANIM_VICTORY:
					return;
				case PLAYER_ANIM_IDLE_3_1:
					break;
				// The in-air clip does not wait for its end: landing switches at once to the
				// matching end clip, which must finish before idle resumes.
				case PLAYER_ANIM_HOP_AIR:
					this.m_eNextAnim = PLAYER_ANIM_HOP_END;
					return;
				case PLAYER_ANIM_HOP_END:
					if (!this.m_pMainAnimControllerData.DoneAnimation())
					{
						return;
					}
					this.m_eNextAnim = PLAYER_ANIM_IDLE_1;
					return;
				case PLAYER_ANIM_JUMP_AIR:
					this.m_eNextAnim = PLAYER_ANIM_JUMP_END;
					return;
				case PLAYER_ANIM_JUMP_END:
					if (!this.m_pMainAnimControllerData.DoneAnimation())
					{
						return;
					}
					this.m_eNextAnim = PLAYER_ANIM_IDLE_1;
					return;
				case PLAYER_ANIM_INVALID:
					if (!this.m_pMainAnimControllerData.DoneAnimation())
					{
						return;
					}
					this.m_eNextAnim = PLAYER_ANIM_IDLE_1;
					return;
				default:
					return;
				}
				if (this.m_pMainAnimControllerData.DoneAnimation())
				{
					this.m_eNextAnim = PLAYER_ANIM_IDLE_3_2;
					return;
				}
				break;
			}
			default:
				return;
			}
		}

		/// <summary>
		/// Steps the loss overlay through three clips. The first plays until done, the timer then
		/// resets, the second is held for more than PLAYER_DEAD_SHADOW_TIME, and the third then
		/// takes over. The requested main animation is applied last, every frame.
		/// </summary>
		protected void UpdateAnimation()
		{
			switch (this.GetState())
			{
			case PLAYER_STATE_DEAD_LOSS:
				switch (this.m_iAnimDeadState)
				{
				case PLAYER_ANIM_DEAD_1:
					if (!this.m_pFailAnimControllerData.DoneAnimation())
					{
						break;
					}
					this.m_iAnimDeadState = PLAYER_ANIM_DEAD_2;
					this.m_pFailAnimControllerData.SetActiveAnimation(AnimationConstants.ANI_ANIMID(769));
					this.m_iAnimTime = 0;
					break;
				case PLAYER_ANIM_DEAD_2:
					if (PLAYER_DEAD_SHADOW_TIME >= this.m_iAnimTime)
					{
						break;
					}
					this.m_iAnimDeadState = PLAYER_ANIM_DEAD_3;
					this.m_pFailAnimControllerData.SetActiveAnimation(AnimationConstants.ANI_ANIMID(770));
					break;
				}
				break;
			}
			this.SetAnimState(this.m_eNextAnim);
		}

		/// <summary>
		/// Offsets the drawn position from the destination cell by the remaining distance, against
		/// the direction of travel, so the offset reaches zero on landing. It also lifts the sprite
		/// along a parabola and pins m_vShadow to the ground point.
		/// </summary>
		protected void UpdateScreenPos()
		{
			Vector2 vPos = this.m_vPos;
			if (this.m_eControlState != PLAYER_CTRL_STATE_MOVE_LEFT)
			{
				if (this.m_eControlState != PLAYER_CTRL_STATE_MOVE_RIGHT)
				{
					if (this.m_eControlState != PLAYER_CTRL_STATE_MOVE_UP)
					{
						if (this.m_eControlState == PLAYER_CTRL_STATE_MOVE_DOWN)
						{
							vPos.Y = vPos.Y - this.m_fMoveDistance;
						}
						else
						{
							// With no move in progress, the shadow is placed under the sprite and
							// m_vPos is left as it is. This early return also keeps the arc code
							// from dividing by m_fMoveTotalHalf = 0.
							this.m_vShadow.X = vPos.X;
							this.m_vShadow.Y = vPos.Y;
							return;
						}
					}
					else
					{
						vPos.Y = vPos.Y + this.m_fMoveDistance;
					}
				}
				else
				{
					vPos.X = vPos.X - this.m_fMoveDistance;
				}
			}
			else
			{
				vPos.X = vPos.X + this.m_fMoveDistance;
			}
			this.m_vShadow.X = vPos.X;
			this.m_vShadow.Y = vPos.Y;
			// fHopOffset runs from −half at the start to +half at landing, so (fHopOffset² −
			// half²) is 0 at both ends and −half² at the midpoint.
			float fHopOffset = this.m_fMoveTotalHalf - this.m_fMoveDistance;
			float fHeightFactor = 1f;
			switch (EscapeGameManager.getInstance().getGameMode())
			{
			case EscapeGameManager.eGameMode.GAME_MODE_INTRO:
			case EscapeGameManager.eGameMode.GAME_MODE_EASY:
				fHeightFactor = this.m_vGridHalfSize.X / this.m_fMoveTotalHalf * PLAYER_EASY_HEIGHT_FACTOR;
				break;
			case EscapeGameManager.eGameMode.GAME_MODE_INTRO_2:
			case EscapeGameManager.eGameMode.GAME_MODE_MEDIUM:
				fHeightFactor = this.m_vGridHalfSize.X / this.m_fMoveTotalHalf * PLAYER_MEDIUM_HEIGHT_FACTOR;
				break;
			case EscapeGameManager.eGameMode.GAME_MODE_HARD:
			default:
				fHeightFactor = this.m_vGridHalfSize.X / this.m_fMoveTotalHalf * PLAYER_HARD_HEIGHT_FACTOR;
				break;
			}
			// With m_vGridHalfSize.X = 40 and a 160 move on hard, half = 80 and the factor is 40 /
			// 80 × 0.025 = 0.0125. The midpoint offset is then (0 − 6400) × 0.0125 = −80, the
			// highest point of the arc.
			vPos.Y = vPos.Y + (fHopOffset * fHopOffset - this.m_fMoveTotalHalf * this.m_fMoveTotalHalf) * fHeightFactor;
			this.m_vPos = vPos;
		}
	}
}
