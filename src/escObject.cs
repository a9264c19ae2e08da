/*
 * Base for objects placed on a square play grid centred on the screen. Init picks a cell size from
 * the current game mode and works out the grid's top-left corner. UpdateScreenToGridPos turns the
 * grid position plus an offset into the screen position of that cell's centre, and Update copies
 * it into m_vPos. State and animation-state changes go through SetState and SetAnimState, which
 * let subclasses veto a change in the Clean hooks and react to it in the Init hooks.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace Escape
{
    public class escObject : itrBaseUIObject
    {
        /// <summary>
        /// Half a grid cell in pixels at scale 1; each mode multiplies these by its size factor.
        /// </summary>
        public const int SCREEN_GRID_HALF_WIDTH = 25;
        public const int SCREEN_GRID_HALF_HEIGHT = 18;
        public const int SCREEN_GRID_CENTER_OFFSET_X = 0;
        public const int SCREEN_GRID_CENTER_OFFSET_Y = 0;
        public const int SCREEN_CENTER_X = 250;
        public const int SCREEN_CENTER_Y = 400;

        /// <summary>
        /// Scale factors per difficulty: easy gives half-cells of 43.75 by 31.5 pixels, hard 25 by
        /// 18.
        /// </summary>
        public const float SCREEN_GRID_EASY_SIZE = 1.75f;
        public const float SCREEN_GRID_MEDIUM_SIZE = 1.25f;
        public const float SCREEN_GRID_HARD_SIZE = 1.00f;

        /// <summary>
        /// Screen position used by the object, set from m_vGridScreenPos on each Update.
        /// </summary>
        protected Vector2 m_vPos;

        protected byte m_eState;
        protected byte m_eLastState;

        protected sbyte m_eLastAnimState;
        protected sbyte m_eAnimState;

        /// <summary>
        /// m_vGridPos is in cells; the other vectors are in pixels.
        /// </summary>
        protected Vector2 m_vGridScreenPos;
        protected Vector2 m_vGridPos;
        protected Vector2 m_vGridSize;
        protected Vector2 m_vGridHalfSize;
        protected Vector2 m_vGridTopLeft;
        protected Vector2 m_vGridCenter;
        protected Vector2 m_vGridOffset;

        protected escObject()
        {
        }
        /// <summary>
        /// Resets grid position and offset, so the screen position must be recomputed with
        /// UpdateScreenToGridPos before Update moves the object. The intro modes share the easy and
        /// medium sizes, and any unlisted mode gets the hard size.
        /// </summary>
        public virtual void Init(int x, int y)
        {
            m_vGridPos = Vector2.Zero;

            m_vGridOffset = Vector2.Zero;

            switch (EscapeGameManager.getInstance().getGameMode())
            {
                case EscapeGameManager.eGameMode.GAME_MODE_INTRO:
                case EscapeGameManager.eGameMode.GAME_MODE_EASY:
                    m_vGridCenter.X = SCREEN_CENTER_X;
                    m_vGridCenter.Y = SCREEN_CENTER_Y;

                    m_vGridHalfSize.X = SCREEN_GRID_EASY_SIZE * SCREEN_GRID_HALF_WIDTH;
                    m_vGridHalfSize.Y = SCREEN_GRID_EASY_SIZE * SCREEN_GRID_HALF_HEIGHT;
                break;
                case EscapeGameManager.eGameMode.GAME_MODE_INTRO_2:
                case EscapeGameManager.eGameMode.GAME_MODE_MEDIUM:
                    m_vGridCenter.X = SCREEN_CENTER_X;
                    m_vGridCenter.Y = SCREEN_CENTER_Y;

                    m_vGridHalfSize.X = SCREEN_GRID_MEDIUM_SIZE * SCREEN_GRID_HALF_WIDTH;
                    m_vGridHalfSize.Y = SCREEN_GRID_MEDIUM_SIZE * SCREEN_GRID_HALF_HEIGHT;
                break;
                case EscapeGameManager.eGameMode.GAME_MODE_HARD:
                default:
                    m_vGridCenter.X = SCREEN_CENTER_X;
                    m_vGridCenter.Y = SCREEN_CENTER_Y;

                    m_vGridHalfSize.X = SCREEN_GRID_HARD_SIZE * SCREEN_GRID_HALF_WIDTH;
                    m_vGridHalfSize.Y = SCREEN_GRID_HARD_SIZE * SCREEN_GRID_HALF_HEIGHT;
                break;
            }

            m_vGridSize = new Vector2(m_vGridHalfSize.X * 2, m_vGridHalfSize.Y * 2);

            // The top-left corner lies 12 half-cells, that is 6 cells, left of and above the
            // centre; in hard mode that is (250-300, 400-216) = (-50, 184).
            m_vGridTopLeft = new Vector2(
                m_vGridCenter.X - (m_vGridHalfSize.X * 12), 
                m_vGridCenter.Y - (m_vGridHalfSize.Y * 12)
                );
        }

        public virtual void InitAssets()
        {
        }

        /// <summary>
        /// Screen centre of the cell at m_vGridPos; in hard mode, cell (0,0) with no offset maps to
        /// (-50+25, 184+18) = (-25, 202).
        /// </summary>
        public virtual void UpdateScreenToGridPos()
        {
            m_vGridScreenPos.X = m_vGridOffset.X + m_vGridTopLeft.X + (m_vGridPos.X * m_vGridSize.X) + m_vGridHalfSize.X; 
            m_vGridScreenPos.Y = m_vGridOffset.Y + m_vGridTopLeft.Y + (m_vGridPos.Y * m_vGridSize.Y) + m_vGridHalfSize.Y; 
        }


        public override void Render(BasicEffect pEffect)
        {
            base.Render(pEffect);
        }
        public override void Update(float fTimeElapsed)
        {
            // Only copies the position computed by UpdateScreenToGridPos, so grid moves show once
            // that has run.
            m_vPos = m_vGridScreenPos;
        }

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

        public virtual byte GetState()
        {
            return m_eState;
        }
        /// <summary>
        /// If CleanState refuses, the state stays unchanged and true is returned; otherwise the old
        /// state goes into m_eLastState and the result of InitState is returned.
        /// </summary>
        public virtual bool SetState(byte eNewState)
        {
            if (!CleanState(eNewState))
            {
                return true;
            }

            m_eLastState = m_eState;
            m_eState = eNewState;

            if (!InitState())
            {
                return false;
            }

            return true;
        }

        public virtual sbyte GetAnimState()
        {
            return m_eAnimState;
        }
        /// <summary>
        /// Unlike SetState, a refused change returns false; by default that happens when the new
        /// animation state equals the current one, so InitAnimState is not rerun for a repeat.
        /// </summary>
        public virtual bool SetAnimState(sbyte eNewState)
        {
            if (!CleanAnimState(eNewState))
            {
                return false;
            }

            m_eLastAnimState = m_eAnimState;
            m_eAnimState = eNewState;

            if (!InitAnimState())
            {
                return false;
            }

            return true;
        }

        public Vector2 GetGridHalfSize()
        {
            return m_vGridHalfSize;
        }

        public Vector2 GetGridCenter()
        {
            return m_vGridCenter;
        }

        public Vector2 GetGridScreenPos()
        {
            return m_vGridScreenPos;
        }
        public Vector2 GetGridPos()
        {
            return m_vGridPos;
        }

        /// <summary>
        /// Recomputes the screen position at once, so the new offset applies on the next Update.
        /// </summary>
        public virtual void SetGridOffset(float fOffsetX, float fOffsetY)
        {
            m_vGridOffset.X = fOffsetX;
            m_vGridOffset.Y = fOffsetY;
            UpdateScreenToGridPos();
        }

        protected virtual bool InitState()
        {
            return true;
        }
        /// <summary>
        /// Return false to keep the current state; the base accepts every change.
        /// </summary>
        protected virtual bool CleanState(byte eNewState)
        {
            return true;
        }
        protected virtual bool InitAnimState()
        {
            return true;
        }
        protected virtual bool CleanAnimState(sbyte eNewState)
        {
            if (m_eAnimState == eNewState)
            {
                return false;
            }

            return true;
        }
    }
}
