/*
 * Shows a swipeable column of image and text items, spaced Offset apart along Y, with the item at
 * IndexAt highlighted. Touch positions are mapped as (screen width - Y, X) before hit testing. A
 * swipe is tracked from first touch to release, and TouchUp picks the new index and sets a pan
 * offset and speed. Update then moves the pan back to zero and repositions every item each frame.
 * Render clips the items to a scissor rectangle built in createInstance.
 */
using System;
using ELVEVIO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Escape {
    public class itrUIPageView:itrHudView {
        /// <summary>
        /// Upper bound, in milliseconds, for the swipe hold time that Update accumulates.
        /// </summary>
        private const float PAGEVIEW_SWIPEMAX = 300.0f;

        private int m_iIndexAt;
        private float m_fOffset;
        private bool m_bSwipe;
        private float m_fSwipeTime;
        private float m_fOffsetPan;
        private float m_fOffsetSpeed;
        private bool m_bPanSwipe;
        private bool m_bPanLeft;
        private bool m_bPanRight;
        private bool m_bPanning;
        private bool m_bClipping;

        private float m_fHalfWidth;
        private float m_fThirdHalfWidth;
        private float m_left, m_right, m_top, m_bottom;

        private Vector2 m_vTouchDown = Vector2.Zero;
        private Vector2 m_vTouchMove = Vector2.Zero;
        private Vector2 m_vTouchUp = Vector2.Zero;
        private int m_iActiveTouchId = -1;
        private bool m_bEnabled = true;
        
		private RasterizerState m_pRasterizeState;
		protected Rectangle m_scissorRectangle;
		
        protected itrUIPageView() {
        }

        public float Offset {
            get { return m_fOffset; }
            set { m_fOffset = value; }
        }

        public int IndexAt {
            get { return m_iIndexAt; }
            set { m_iIndexAt = value; }
        }

        public static itrUIPageView createInstance(Vector2 dimensions, Vector2 center) {
            itrUIPageView pItem = new itrUIPageView();
            if (pItem == null) {
                return null;
            }

            pItem.m_vCenter = center;
            pItem.m_vDimensions = dimensions;
            pItem.m_fHalfWidth = dimensions.X / 2f;
            pItem.m_fThirdHalfWidth = pItem.m_fHalfWidth * 0.667f;

            // Left and right use half of dimensions.Y around center.X, while top and bottom use
            // half of dimensions.X around center.Y. For example, dimensions (400,200) and center
            // (240,400) give left 140, right 340, top 200 and bottom 600.
            pItem.m_left = center.X - (dimensions.Y / 2);
            pItem.m_right = center.X + (dimensions.Y / 2);
            pItem.m_top = center .Y- (dimensions.X / 2);
            pItem.m_bottom = center.Y+ (dimensions.X / 2);
			
			pItem.m_pRasterizeState = new RasterizerState();
			pItem.m_pRasterizeState.ScissorTestEnable = true;
			
			// The clip is 16 units narrower than dimensions.X. The computed y becomes the
			// rectangle's X, and x becomes its Y.
			int iWidth = (int)(pItem.m_vDimensions.X-16);
			int iHeight = (int)pItem.m_vDimensions.Y;
	
			int x = (int)(MainApp.getInstance.getActualScreenWidth() - pItem.m_vCenter.X-(iHeight /2));
			int y = (int)(MainApp.getInstance.getActualScreenHeight() - pItem.m_vCenter.Y-(iWidth / 2));
			pItem.m_scissorRectangle = new Rectangle(y, x, iWidth, iHeight);
            return pItem;
        }

        /// <summary>
        /// The device rasterizer state is saved, swapped for the scissor-enabled one, and then
        /// restored with the app's default scissor rectangle, so the clipping applies only to these
        /// items.
        /// </summary>
        public override void Render(BasicEffect pEffect) {
			RasterizerState defrs = MainApp.graphics.GraphicsDevice.RasterizerState;
			MainApp.graphics.GraphicsDevice.RasterizerState = m_pRasterizeState;
			MainApp.graphics.GraphicsDevice.ScissorRectangle = m_scissorRectangle;
            for (int i = 0, max= m_listOfElementsRender.Count; i < max; ++i) {
                m_listOfElementsRender[i].Render(pEffect);
            }
			MainApp.graphics.GraphicsDevice.RasterizerState = defrs;
			MainApp.graphics.GraphicsDevice.ScissorRectangle = MainApp.getInstance.getDefaultScissorRectangle();
        }

        public override void Update(float fTimeElapsed) {
            // The hold time advances by the physics time step rather than fTimeElapsed, and stops
            // at 300.
            if (m_bSwipe && m_fSwipeTime < PAGEVIEW_SWIPEMAX) {
                m_fSwipeTime += PhysicsView.getInstance().getTimeStepMS();
                if (m_fSwipeTime > PAGEVIEW_SWIPEMAX) {
                    m_fSwipeTime = PAGEVIEW_SWIPEMAX;
                }
            }
            if (m_bPanSwipe) {
                // The pan moves by the speed while it keeps the sign of its direction: negative
                // for left, positive for right. Once it reaches or crosses zero, it snaps to 0 and
                // the pan ends.
                if ((m_bPanLeft && m_fOffsetPan < 0) || (m_bPanRight && m_fOffsetPan > 0)) {
                    m_fOffsetPan += m_fOffsetSpeed;
                } else {
                    m_fOffsetPan = 0;
                    m_fOffsetSpeed = 0;
                    m_bPanSwipe = false;
                    m_bPanLeft = false;
                    m_bPanRight = false;

                }
            }
            Vector2 vOffset = m_vCenter;
            // Items start at center.Y plus Offset times IndexAt, minus the pan, and each one moves
            // back by Offset. With Offset 100, IndexAt 2 and no pan, items sit at +200, +100 and
            // +0, so the selected item is centered.
            vOffset.Y += (m_fOffset * m_iIndexAt) - m_fOffsetPan;
            itrBaseUIObject pObj;
            for (int i = 0, max = m_listOfElementsRender.Count; i < max; ++i) {
                pObj = m_listOfElementsRender[i];
                if (pObj.getType() == itrBaseUIObject.eUIObjectType.UI_TYPE_IMAGE) {
                    itrUIObjectImage pImage = (itrUIObjectImage)pObj;
                    pImage.setPosition(vOffset);
                    // i counts every element in the list, while only image and text elements move
                    // the Y position.
                    if (m_iIndexAt == i) {
                        pImage.setAlpha(1);
                    } else {
                        pImage.setAlpha(0.5f);
                    }
                    vOffset.Y -= m_fOffset;
                } else if (pObj.getType() == itrBaseUIObject.eUIObjectType.UI_TYPE_TEXT) {
                    itrUIObjectText pText = (itrUIObjectText)pObj;

                    pText.setCenter(vOffset.X, vOffset.Y);
                    if (m_iIndexAt == i) {
                        pText.setAlpha(1);
                    } else {
                        pText.setAlpha(0.5f);
                    }
                    vOffset.Y -= m_fOffset;

                }

            }
        }

        public override void HandleInputBegan(TouchCollection touches, ref bool bValid) {
            // A new touch is ignored while a pan animation or swipe is running, or while the view
            // is disabled.
            if (m_bPanSwipe || m_bSwipe || m_bEnabled == false) {
                return;
            }
            int iCount = touches.Count;
            TouchLocation touch;
            int i = 0;
            Vector2 position;
            for (; i < iCount; ++i) {
                touch = touches[i];
                position = touch.Position;

                m_vTouchDown = new Vector2(MainApp.getInstance.getActualScreenWidth() - position.Y, position.X);

                // Only the first touch inside the area starts a swipe. Its id is remembered and
                // bValid is set so the caller knows the touch was taken.
                if (PointInside(m_vTouchDown.X, m_vTouchDown.Y)) {
                    m_fSwipeTime = 0;
                    m_bSwipe = true;
                    m_iActiveTouchId = touch.Id;
                    bValid = true;
                    return;
                }

            }
        }

        public override void HandleInputMove(TouchCollection touches) {
            if (!m_bSwipe || m_bEnabled == false) {
                return;
            }

            int iCount = touches.Count;
            TouchLocation touch;
            int i = 0;
            Vector2 position;
            for (; i < iCount; ++i) {
                touch = touches[i];
                if (m_iActiveTouchId == touch.Id) {
                    position = touch.Position;
                    m_vTouchMove = new Vector2(MainApp.getInstance.getActualScreenWidth() - position.Y, position.X);
                    if (PointInside(m_vTouchMove.X, m_vTouchMove.Y)) {
                        // The pan follows half of the vertical drag since touch-down. Moves
                        // outside the area still update m_vTouchMove but leave the pan unchanged.
                        m_fOffsetPan = m_vTouchMove.Y - m_vTouchDown.Y;
                        m_fOffsetPan /= 2.0f;
                    }

                    break;

                }

            }
        }

        public override void HandleInputEnd(TouchCollection touches) {
            if (!m_bSwipe || m_bEnabled == false) {
                return;
            }
            int iCount = touches.Count;
            TouchLocation touch;
            int i = 0;
            Vector2 position;
            for (; i < iCount; ++i) {
                touch = touches[i];
                if (touch.Id == m_iActiveTouchId) {
                    position = touch.Position;

                    m_vTouchUp = new Vector2(MainApp.getInstance.getActualScreenWidth() - position.Y, position.X);
                    // A release outside the area is replaced with the last move point.
                    if (!PointInside(m_vTouchUp.X, m_vTouchUp.Y)) {
                        m_vTouchUp = m_vTouchMove;
                    }
                    TouchUp();
                    break;

                }
            }

        }

        /// <summary>
        /// Left empty, so held touches have no effect on this view.
        /// </summary>
        public override void HandleInputPersist(TouchCollection touches, ref bool bValid) {

        }

        public void setEnable(bool enable) {
            m_bEnabled = enable;
            // A swipe under way is dropped, since HandleInputEnd ignores its release while
            // disabled.
            if (!enable) {
                m_bSwipe = false;
                m_iActiveTouchId = -1;
            }
        }

        public void TouchUp() {
            Vector2 vDirection;
            float fDistance;
            vDirection = (m_vTouchUp - m_vTouchDown);
            // The direction is normalized, so fDistance is 1 for any nonzero drag, and the speed
            // depends on hold time alone: 300 ms gives 0.5, which is clamped up to 7. A
            // zero-length drag gives NaN, so neither branch below runs.
            vDirection.Normalize();
            fDistance = vDirection.Length();
            int iOldIndex = m_iIndexAt;
            m_fOffsetSpeed = fDistance * (m_fSwipeTime / 600.0f);
            if (m_fOffsetSpeed < 7.0f) {
                m_fOffsetSpeed = 7.0f;
            } else if (m_fOffsetSpeed > 14) {
                m_fOffsetSpeed = 14;
            }
            // A drag toward lower Y selects the next item if there is one. At the last item it
            // springs back with speed 7.
            if (vDirection.Y < 0) {
                if (m_iIndexAt < (m_listOfElementsRender.Count - 1)) {
                    // Adding half the width shifts the content the other way so it can animate
                    // back. A drag pan of -30 becomes 170 and slides down to 0 at speed -7.
                    m_fOffsetPan += m_fHalfWidth;
                    m_iIndexAt += 1;
                    m_fOffsetSpeed = -m_fOffsetSpeed;
                    m_bPanSwipe = true;
                    m_bPanRight = true;
                } else {
                    m_bPanSwipe = true;
                    m_bPanLeft = true;
                    m_fOffsetSpeed = 7.0f;
                }
            } else if (vDirection.Y > 0) {
                // A drag toward higher Y selects the previous item. At the first item it springs
                // back with speed -7.
                if (m_iIndexAt > 0) {
                    m_fOffsetPan -= m_fHalfWidth;
                    m_iIndexAt -= 1;
                    m_bPanSwipe = true;
                    m_bPanLeft = true;
                } else {
                    m_bPanSwipe = true;
                    m_bPanRight = true;
                    m_fOffsetSpeed = -7.0f;
                }
            }
            // When the pan and speed share a sign, both speed and direction flip so the motion
            // heads toward zero. For example, a pan of -250 plus 200 gives -50 with speed -7,
            // which becomes +7 moving left.
            if ((m_fOffsetPan < 0 && m_fOffsetSpeed < 0) || (m_fOffsetPan > 0 && m_fOffsetSpeed > 0 && m_bPanSwipe)) {
                m_fOffsetSpeed = -m_fOffsetSpeed;
                m_bPanLeft = !m_bPanLeft;
                m_bPanRight = !m_bPanRight;
            }
            // The forward sound plays when the index changed, and the other sound plays when it
            // stayed the same.
            if (iOldIndex != m_iIndexAt) {
                EngineManager.Instance.GetGameManager().soundMenuForward();
            } else {
                EngineManager.Instance.GetGameManager().soundMenuBack2();
            }
            m_bSwipe = false;
            m_bPanning = false;
            m_iActiveTouchId = -1;
            m_fSwipeTime = 0;
        }

        /// <summary>
        /// x is tested against left and right, while y is flipped to screen height minus y before
        /// testing against top and bottom. With a screen height of 480 and top 200, a y of 300 maps
        /// to 180 and falls outside.
        /// </summary>
        public bool PointInside(float x1, float y1) {
            if ((m_left > x1) || (m_right < x1) || (m_top > MainApp.getInstance.getActualScreenHeight() - y1) || (m_bottom < MainApp.getInstance.getActualScreenHeight() - y1)) {
                return false;
            }
            return true;
        }
    }
}
