/*
 * Holds the single game view that runs the per-frame level-load state machine, sets the
 * orthographic projection and routes touches to the HUD. createInstance stores the instance that
 * getInstance returns, and setup sets the fixed time step and starts the STATE_LOADING sequence.
 * Each update ticks the game manager and audio, then advances the state. setLoadLevelHash and
 * restartLevel start FADE_OUT, which waits for LoadStart. LOAD_LEVEL then unloads, resets and
 * loads, and FADE_IN waits for LoadEnd before returning to NORMAL. Touch handlers pass input to
 * the HUD only in NORMAL with HudInput set, and otherwise reset the HUD's input.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using ELVEVIO;

namespace Escape
{
	public class PhysicsView : itrBaseView
	{
		public bool SwapBuffers
		{
			get { return m_bSwapBuffers; }
			set { m_bSwapBuffers = value; }
		}
		public bool DisableInput
		{
			get { return m_bDisableInput; }
			set { m_bDisableInput = value; }
		}
		public bool PhysInput
		{
			get { return m_bPhysInput; }
			set { m_bPhysInput = value; }
		}
		public bool HudInput
		{
			get { return m_bHudInput; }
			set { m_bHudInput = value; }
		}
		public int TotalLevelCount
		{
			get { return m_iTotalLevels; }
			set { m_iTotalLevels = value; }
		}
		public physAABB ScreenAABB
		{
			get { return m_screenAABB; }
		}
		public float AccelRotation
		{
			get { return m_fAccelRotation; }
		}
		public float TargetTimeStepMS
		{
			get { return m_fTargetTimeStepMS; }
		}
		public float TouchTimeStampDiff
		{
			get { return m_fTouchTimeStampDiff; }
		}
		public enum eGameState
		{
			STATE_LOADING,
			STATE_LOAD_SKIP_FRAME,
			STATE_LOADING_NOW,
			STATE_NORMAL,
			STATE_LOAD_LEVEL,
			STATE_UNLOAD_LEVEL,
			STATE_FADE_IN,
			STATE_FADE_OUT,
		};

		private const int kIterations = 10;

        private const int kCameraOffsetFactor = 3;
        private const int kCameraSpeed = 10;
        private const float kCameraMinimumMovement = 0.05f;

        /// <summary>
        /// Stays null until createInstance runs, so getInstance returns null before then.
        /// </summary>
        private static PhysicsView g_instance = null;

		private int m_iRandomSeed;
		private uint m_iLevelHash; // current level hash
		private int m_iTargetFramesPerSec;
		private float m_fTargetTimeStepMS;
		private float m_fAccelRotation;

		/// <summary>
		/// Hash of the level that the next LOAD_LEVEL step passes to load.
		/// </summary>
		private uint m_iLoadNewLevelName;
		private int m_iTotalLevels;

		private float m_fTouchTimeStampDiff;
		private float m_fTouchPrevTimeStamp;

		private bool m_bSwapBuffers = true;
		private bool m_bUnloadLevel = false;
		private bool m_bResetVars = false;
		private bool m_bDisableInput = false;

		private bool m_bPhysInput = true;
		private bool m_bHudInput = true;

		/// <summary>
		/// A Z rotation of angle 0, that is the identity, multiplied into the effect's World
		/// matrix.
		/// </summary>
		private Matrix m_rotMat = Matrix.CreateRotationZ(0);
		/// <summary>
		/// These public matrices are a quarter-turn and a half-turn about Z.
		/// </summary>
		public Matrix m_hudRotMat = Matrix.CreateRotationZ((float)Math.PI / 2);
		public Matrix m_hudRotMatZero = Matrix.CreateRotationZ((float)Math.PI);

		private bool m_bIsInMenu = false;

		public DisplayOrientation m_eOrientation = DisplayOrientation.LandscapeLeft;

		private eGameState m_eGameState = eGameState.STATE_NORMAL;

		/// <summary>
		/// Half-screen extents centred on the origin, refreshed on every Render.
		/// </summary>
		public physAABB m_screenAABB = new physAABB();

		public static PhysicsView getInstance()
		{
			return g_instance;
		}

		/// <summary>
		/// Each call creates a new view and replaces the stored singleton.
		/// </summary>
		public static PhysicsView createInstance(Rectangle pFrame)
		{
			PhysicsView pView = new PhysicsView();

			if(pView == null)
			{
				return pView;
			}

			g_instance = pView;

			return pView;
		}

		public override void resume()
		{
			base.resume();
		}

		public override void suspend()
		{
			base.suspend();
		}

		/// <summary>
		/// Empty override, so closing this view does nothing and the base close is not run.
		/// </summary>
		public override void close()
		{

		}

		/// <summary>
		/// The back button goes straight to the game manager.
		/// </summary>
		public override void onDeviceButtonBack() {
			EngineManager.Instance.GetGameManager().onDeviceButtonBack();
		}

		public void onDeviceOrientationChanged(DisplayOrientation orientation)
		{
		}

		/// <summary>
		/// Outside NORMAL (loading, fading, level switch) the HUD's input is reset, so no touch
		/// started during a transition keeps being tracked.
		/// </summary>
		public override void HandleInputBegan(TouchCollection touches, ref bool bValid)
		{
            if( m_eGameState != eGameState.STATE_NORMAL )
            {
                itrHudView hudView = EngineManager.Instance.GetHud();
				if(hudView != null)
				{
					hudView.ResetInput();
				}
                return;
            }

            bool bPersistValid = false;

            // Cleared before the HUD runs, so bValid reports only what the HUD claimed. The
            // persist result in bPersistValid is not passed back.
            bValid = false;
            if( m_bHudInput == true )
            {
				EngineManager.Instance.GetHud().HandleInputBegan(touches, ref bValid);
				// Persist runs right after Began with the same touches, so the HUD can treat a
				// press as held from its first frame.
				EngineManager.Instance.GetHud().HandleInputPersist(touches, ref bPersistValid); 
                return;
            }
			// Reached only when HudInput is false; the HUD is reset on every such call, so it
			// keeps no half-tracked touches.
			EngineManager.Instance.GetHud().ResetInput();
		}

		public override void HandleInputMove(TouchCollection touches)
		{
            if( m_eGameState != eGameState.STATE_NORMAL )
            {
                itrHudView hudView = EngineManager.Instance.GetHud();
				if(hudView != null)
				{
					hudView.ResetInput();
				}
                return;
            }

            if( m_bHudInput == true )
            {
				EngineManager.Instance.GetHud().HandleInputMove(touches);
                return;
            }
			EngineManager.Instance.GetHud().ResetInput();
		}

		public override void HandleInputEnd(TouchCollection touches)
		{
            if( m_eGameState != eGameState.STATE_NORMAL )
            {
                itrHudView hudView = EngineManager.Instance.GetHud();
				if(hudView != null)
				{
					hudView.ResetInput();
				}
                return;
            }
            if( m_bHudInput == true )
            {
				EngineManager.Instance.GetHud().HandleInputEnd(touches);
                return;
            }
			EngineManager.Instance.GetHud().ResetInput();
		}

		public override void HandleInputPersist(TouchCollection touches, ref bool bValid)
		{
		}
		
		/// <summary>
		/// Sets the projection through UpdateView, whose depth range is 0 to 10, then refreshes the
		/// screen AABB and the World matrix as Render does.
		/// </summary>
		private void updateScreenBounds()
		{
			UpdateView((int)MainApp.getInstance.getActualScreenWidth(), (int)MainApp.getInstance.getActualScreenHeight());

			m_screenAABB.lowerBound.X = -MainApp.getInstance.getScreenWidthHalf();
			m_screenAABB.lowerBound.Y = -MainApp.getInstance.getScreenHeightHalf();
			m_screenAABB.upperBound.X = MainApp.getInstance.getScreenWidthHalf();
			m_screenAABB.upperBound.Y = MainApp.getInstance.getScreenHeightHalf();

			Matrix worldMat = Matrix.CreateTranslation(0, 0, 0);
			MainApp.getInstance.getEffect.World = Matrix.Multiply(worldMat, m_rotMat);
		}

		/// <summary>
		/// The height always spans 48 units (-24 to 24) and the width spans ratio × 48. For
		/// example, 800×480 gives a ratio of about 1.667 and X extents of ±40. The Y bounds are
		/// passed as left/right and the X bounds as bottom/top, so the projection's horizontal
		/// range is ±24 and its vertical range is ±40.
		/// </summary>
		protected void UpdateView(int w, int h)
		{
			float ratio = (float)w / (float)h;

			// Screen Height is meters across.
			Vector2 aabbExtents = new Vector2(ratio * 24f, 24f);

			Vector2 vLowerBound = -aabbExtents;
			Vector2 vUpperBound = aabbExtents;
			MainApp.getInstance.getEffect.Projection = Matrix.CreateOrthographicOffCenter(vLowerBound.Y, vUpperBound.Y, vLowerBound.X, vUpperBound.X, 0, 10f);
		}

		/// <summary>
		/// The game manager is always stepped by the fixed m_fTargetTimeStepMS, never by measured
		/// time, and this happens in every state before the switch.
		/// </summary>
		public void update()
		{
			EngineManager.Instance.GetGameManager().Update(m_fTargetTimeStepMS);
			if(EngineManager.Instance.GetAudioManager() != null)
			{
				EngineManager.Instance.GetAudioManager().Update();
			}

			switch(m_eGameState)
			{
				case eGameState.STATE_LOADING_NOW:
				{
					EngineManager.Instance.SetupLong();
					break;
				}
				// LOADING only moves to LOADING_NOW, so SetupLong first runs on the next update.
				// LOADING_NOW keeps calling SetupLong each update until the state is changed from
				// outside.
				case eGameState.STATE_LOADING:
				{
					m_eGameState = eGameState.STATE_LOADING_NOW;
					break;
				}
				// Polled every update until LoadStart returns true. Only then does the music
				// fade-out start, once, and the state move on.
				case eGameState.STATE_FADE_OUT:
				{
					if(EngineManager.Instance.GetGameManager().LoadStart() == true)
					{
						if(EngineManager.Instance.GetAudioManager() != null)
						{
							EngineManager.Instance.GetAudioManager().initFadeOutMusic();
						}
						m_eGameState = eGameState.STATE_LOAD_LEVEL;
					}
					break;
				}
				case eGameState.STATE_FADE_IN:
				{
					if(EngineManager.Instance.GetGameManager().LoadEnd() == true)
					{
						if(EngineManager.Instance.GetAudioManager() != null)
						{
							EngineManager.Instance.GetAudioManager().initFadeInMusic();
						}
						m_eGameState = eGameState.STATE_NORMAL;
					}
					break;
				}
				// Unload, reset and load all happen within a single update in this order. load
				// sets FADE_IN, so the next update polls LoadEnd.
				case eGameState.STATE_LOAD_LEVEL:
				{
					unload();
					EngineManager.Instance.GetGameManager().Reset();
					load(m_iLoadNewLevelName);
					break;
				}
				// In this file only setState can reach this state; it unloads without loading
				// anything and goes straight back to NORMAL.
				case eGameState.STATE_UNLOAD_LEVEL:
				{
					unload();
					m_bUnloadLevel = false;
					m_eGameState = eGameState.STATE_NORMAL;
					break;
				}
			}
		}
		
		public void setState(eGameState eState)
		{
			m_eGameState = eState;
		}

		/// <summary>
		/// Recomputes the projection each frame, with depth 0 to 1 rather than UpdateView's 10, and
		/// refreshes the screen AABB and World before the game manager draws.
		/// </summary>
		public override void Render()
		{
			MainApp.graphics.GraphicsDevice.Clear(Color.White);

			float ratio = (float)MainApp.getInstance.getActualScreenWidth() / (float)MainApp.getInstance.getActualScreenHeight();
			Vector2 vExtents = new Vector2(ratio * 24f, 24f);

			Vector2 vLowerBound = -vExtents;
			Vector2 vUpperBound = vExtents;
			MainApp.getInstance.getEffect.Projection = Matrix.CreateOrthographicOffCenter(vLowerBound.Y, vUpperBound.Y, vLowerBound.X, vUpperBound.X, 0, 1f);

			m_screenAABB.lowerBound.X = -MainApp.getInstance.getScreenWidthHalf();
			m_screenAABB.lowerBound.Y = -MainApp.getInstance.getScreenHeightHalf();
			m_screenAABB.upperBound.X = MainApp.getInstance.getScreenWidthHalf();
			m_screenAABB.upperBound.Y = MainApp.getInstance.getScreenHeightHalf();

			Matrix worldMat = Matrix.CreateTranslation(0, 0, 0);
			MainApp.getInstance.getEffect.World = Matrix.Multiply(worldMat, m_rotMat);

			EngineManager.Instance.GetGameManager().Render();
		}

		/// <summary>
		/// Changes only the music. With bFadeMusic false the call does nothing; otherwise pausing
		/// fades the music out and resuming fades it in.
		/// </summary>
		public void togglePause(Boolean bPaused, Boolean bFadeMusic)
		{
			if(bFadeMusic == true)
			{
				if(bPaused == true)
				{
					if(EngineManager.Instance.GetAudioManager() != null) {
						EngineManager.Instance.GetAudioManager().initFadeOutMusic(); 
					}
				}
				else
				{
					if(EngineManager.Instance.GetAudioManager() != null) {
						EngineManager.Instance.GetAudioManager().initFadeInMusic();
					}
				}
			}

		}

		/// <summary>
		/// Uses only the seconds within the current minute plus the milliseconds, so the result is
		/// 0 to 59999 and wraps each minute. For example, 12 s and 345 ms gives 12345.
		/// </summary>
		private uint getCurrTimeMS()
		{	
			DateTime clock = DateTime.Now;
			return (uint)(clock.Second*1000 + clock.Millisecond);
		}

		public float getTimeStepMS()
		{
			return m_fTargetTimeStepMS;
		}

		public uint getLevelHash()
		{
			return m_iLevelHash;
		}

		public Boolean isNormalState()
		{
			return (m_eGameState == eGameState.STATE_NORMAL);
		}

		public void turnOnFadeIn()
		{
			m_eGameState = eGameState.STATE_FADE_IN;
		}

		//! initialize.
		public void setup(int iFramesPerSec)
		{
			m_iLoadNewLevelName = 0;

			m_iRandomSeed = (int)DateTime.Now.Ticks;
			m_iTargetFramesPerSec = iFramesPerSec;
			m_fTargetTimeStepMS = 1000.0f / iFramesPerSec;
			m_bUnloadLevel = false;
			SwapBuffers = true;
			setAlpha(1);

			m_bPhysInput = true;
			m_bHudInput = true;

			m_eGameState = eGameState.STATE_LOADING;
		}

		private void load(uint iLevelHash)
		{
			// Comparing with the engine's menu hash decides whether the loaded level counts as the
			// menu.
			if(iLevelHash != EngineManager.Instance.g_iMenuHash)
			{
				m_bIsInMenu = false;
			}
			else
			{
				m_bIsInMenu = true;
			}

			m_iLevelHash = iLevelHash;
			m_bDisableInput = false;

			// FADE_IN is set before LevelLoad, so the next update starts polling LoadEnd.
			m_eGameState = eGameState.STATE_FADE_IN;

			EngineManager.Instance.GetGameManager().LevelLoad();

			// unload reads this flag earlier in the same LOAD_LEVEL step, so a checkpoint reload
			// keeps textures loaded. The flag is cleared here after LevelLoad.
			EngineManager.Instance.g_bReloadCheckpoint = false;

			itrHudView hudView = EngineManager.Instance.GetHud();
			if(hudView != null)
			{
				hudView.ResetInput();
			}
		}

		/// <summary>
		/// Textures are unloaded only when no checkpoint reload is pending. Whatever
		/// getSkippedUnloadTexture returns is passed to unloadTextures.
		/// </summary>
		public void unload()
		{
			EngineManager.Instance.GetGameManager().LevelUnload();

			if(EngineManager.Instance.g_bReloadCheckpoint == false)
			{
				// Unload textures
				elvevioSpriteLibrary pSpriteLibrary = EngineManager.Instance.GetSpriteLibrary();
				pSpriteLibrary.unloadTextures(EngineManager.Instance.GetGameManager().getSkippedUnloadTexture());
			}
		}

		/// <summary>
		/// Reloads the current level hash through the full FADE_OUT → LOAD_LEVEL → FADE_IN path and
		/// leaves m_bResetVars unchanged.
		/// </summary>
		public void restartLevel()
		{
			m_iLoadNewLevelName = m_iLevelHash;
			m_eGameState = eGameState.STATE_FADE_OUT;
		}

		public void setLoadLevelHash(uint iLevelHash, Boolean bResetVars)
		{
			m_iLoadNewLevelName = iLevelHash;
			m_bResetVars = bResetVars;

			m_eGameState = eGameState.STATE_FADE_OUT;
		}

		/// <summary>
		/// Scales x to 0..1 from left to right and flips y so the bottom is 0, then blends between
		/// the negative and positive extents. For example, at 800×480, (400,240) maps to (0,0) and
		/// (0,480) maps to (-40,-24).
		/// </summary>
		public Vector2 ConvertScreenToWorld(int x, int y)
		{
			float aabb_width = MainApp.getInstance.getActualScreenWidth();
			float aabb_height = MainApp.getInstance.getActualScreenHeight();
			float wx = x / aabb_width;
			float wy = (aabb_height - y) / aabb_height;
			float ratio = aabb_width / aabb_height;
			Vector2 aabb_extents = new Vector2(ratio * 24, 24);

			Vector2 lower_bounds = new Vector2();
			lower_bounds = -aabb_extents;

			Vector2 upper_bounds = new Vector2();
			upper_bounds = aabb_extents;

			return new Vector2(
				(1 - wx) * lower_bounds.X + wx * upper_bounds.X,
				(1 - wy) * lower_bounds.Y + wy * upper_bounds.Y);
		}

		/// <summary>
		/// Rotates the world point a quarter-turn about the origin. With XNA's row-vector matrices,
		/// T×R puts (x·cos − y·sin, x·sin + y·cos) in row 4, which for π/2 is (−y, x). For example,
		/// world (-40,-24) becomes (24,-40).
		/// </summary>
		public Vector2 ConvertScreenToView(float x, float y) //input is a point
		{
			Vector2 temp = ConvertScreenToWorld((int)x, (int)y);

			Matrix translation = Matrix.CreateTranslation(temp.X, temp.Y, 0);
			Matrix rotation = Matrix.CreateRotationZ((float)Math.PI / 2);

			rotation = Matrix.Multiply(translation, rotation);

			// With its translation zeroed, this matrix is the identity, so the second multiply
			// leaves the result unchanged.
			translation.Translation = new Vector3(0, 0, 0);

			rotation = Matrix.Multiply(rotation, translation);

			return new Vector2(rotation.M41, rotation.M42); //P' = P*T*R
		}

		public Vector2 screenToView(float x, float y)
		{
			return ConvertScreenToView(x, y);
		}
	}

	//========================  AnimControllerConstants  ==================================
	class AnimControllerConstants
	{
		/// <summary>
		/// Eight controller ids, numbered 0 to 7 with no gaps.
		/// </summary>
		public const short ANIMCONTROLLER_CHARACTER_NORM = 0;
		public const short ANIMCONTROLLER_CHARACTER_NORM1 = 1;
		public const short ANIMCONTROLLER_CHARACTER_NORM2 = 2;
		public const short ANIMCONTROLLER_TILE_AND_RIPPLES = 3;
		public const short ANIMCONTROLLER_TILE_AND_RIPPLES1 = 4;
		public const short ANIMCONTROLLER_TILE_AND_RIPPLES2 = 5;
		public const short ANIMCONTROLLER_VICTORY_BIRDS = 6;
		public const short ANIMCONTROLLER_DEFEAT_RAIN = 7;
	}
}
