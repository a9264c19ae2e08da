/*
 * Star-rating control drawn as a vertical column of stars rotated by -90 degrees, so width and
 * height are swapped when its bounds are computed. A touch that starts inside the bounds sets the
 * rating from its distance to the m_fMaxY edge, where the first star sits. Later moves of the same
 * touch keep updating the rating until release, which plays the menu-forward sound. updateScreen
 * shows full images for stars up to the rating and empty ones after, and it runs only when the
 * rating changes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace Escape
{

    public class itrUIStarRating : itrBaseUIObject
    {
        /// <summary>
        /// Current rating; touches keep it between 1 and 5, while setRating stores any value.
        /// </summary>
        private int m_iRating;
        /// <summary>
        /// Spacing between star centres: star width plus 5 pixels.
        /// </summary>
        private float m_fStarOffset;
        private float m_fStarWidth;
        private float m_fStarHeight;
        private int m_iStarCount;

        /// <summary>
        /// Sprite set and id for full and empty stars, stored by setFullImage and setEmptyImage and
        /// applied only in updateScreen.
        /// </summary>
        private byte m_iStarFullSpriteSet = 255;
        private byte m_iStarFullSpriteId = 255;

        private byte m_iStarEmptySpriteSet = 255;
        private byte m_iStarEmptySpriteId = 255;

        /// <summary>
        /// Bounds in the rotated layout, compared in PointInside with touch positions mirrored by
        /// the screen size.
        /// </summary>
        protected float m_fMinX;
        protected float m_fMaxX;
        protected float m_fMinY;
        protected float m_fMaxY;

        /// <summary>
        /// Id of the touch that started inside the control, or -1 when no touch is tracked.
        /// </summary>
        protected int m_iActiveTouchId = -1;


        System.Collections.Generic.List<itrUIObjectImage> m_pStarImages;


        itlTexture m_pStarFullTexture;

        itlTexture m_pStarEmptyTexture;


        protected itrUIStarRating(itrHudView pParent)
            : base(pParent)
        {
        }

        /// <summary>
        /// dimensions.Y sets the X extent and dimensions.X the Y extent. Star i sits at m_fMaxY -
        /// (fStarWidth/2 + i*m_fStarOffset); with maxY 325 and width 40 (spacing 45), stars centre
        /// at 305, 260 and 215.
        /// </summary>
        public static itrUIStarRating createInstance(itrHudView pParent, Vector2 dimensions, Vector2 center, int iStarCount, float fStarWidth, float fStarHeight)
        {
            itrUIStarRating pObj = new itrUIStarRating(pParent);

            if (pObj == null)
            {
                return null;
            }

            pObj.m_vDimensions = dimensions;
            pObj.m_vCenter = center;

            pObj.m_fMinX = center.X - dimensions.Y / 2;
            pObj.m_fMaxX = center.X + dimensions.Y / 2;
            pObj.m_fMinY = center.Y - dimensions.X / 2;
            pObj.m_fMaxY = center.Y + dimensions.X / 2;

            pObj.m_iStarCount = iStarCount;
            pObj.m_fStarWidth = fStarWidth;
            pObj.m_fStarHeight = fStarHeight;
            pObj.m_fStarOffset = fStarWidth + 5;

            pObj.m_pStarImages = new System.Collections.Generic.List<itrUIObjectImage>();

            itrUIObjectImage pStar = null;
            Vector2 pos = Vector2.Zero;
            for (int i = 0; i < iStarCount; i++)
            {
                pos = new Vector2(center.X, pObj.m_fMaxY - (fStarWidth / 2 + i * pObj.m_fStarOffset));
                pStar = itrUIObjectImage.createInstance(
                    new Vector2(fStarWidth, fStarHeight),
                    pos,
                    pParent
                    );

                pStar.setRotation(-90.0f);

                pObj.m_pStarImages.Add(pStar);
            }

            return pObj;
        }

        public override eUIObjectType getType()
        {
            return eUIObjectType.UI_TYPE_STAR_RATING;
        }

        public override void Update(float fTimeElapsed)
        {
        }

        /// <summary>
        /// Draws only the first m_iStarCount images, which createInstance makes equal to the list
        /// size.
        /// </summary>
        public override void Render(BasicEffect pEffect)
        {
            for (int i = 0; i < m_iStarCount; i++)
            {
                m_pStarImages[i].Render(pEffect);
            }
        }
        /// <summary>
        /// Takes the first pressed touch inside the bounds, records its id and sets bValid. The
        /// position is passed to PointInside with X and Y swapped.
        /// </summary>
        public override void HandleInputBegan(TouchCollection touches, ref bool bValid)
        {
            int tCount = touches.Count;
            for (int i = 0; i < tCount; ++i)
            {
                TouchLocation touch = touches[i];

                // Began.
                if (touch.State == TouchLocationState.Pressed)
                {
                    Vector2 p = touch.Position;
                    if (this.PointInside(p.Y, p.X))
                    {
                        // x mirrors the touch's X by the screen height; v.Y is its distance below
                        // m_fMaxY in that space.
                        float x = MainApp.getInstance.getActualScreenHeight()- p.X;
                        Vector2 v = new Vector2(MainApp.getInstance.getActualScreenWidth() - p.Y - m_fMinX, m_fMaxY - x);

                        int currentRating = m_iRating;

                        // Truncation maps each star spacing to one step: with spacing 45, v.Y 100
                        // gives 2 and rating 3, anything from -44 to 44 gives 0 and rating 1, and
                        // 180 or more gives 5.
                        m_iRating = (int)(v.Y / m_fStarOffset);
                        if (m_iRating < 0)
                        {
                            m_iRating = 1;
                        }
                        else if (m_iRating > 4)
                        {
                            m_iRating = 5;
                        }
                        else
                        {
                            m_iRating += 1;
                        }

                        // Ensure the screen only gets updated when an action happens.
                        if (currentRating != m_iRating)
                        {
                            updateScreen();
                        }

                        m_iActiveTouchId = touch.Id;
                        bValid = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Follows only the tracked touch and does not check the bounds, so dragging outside still
        /// updates the rating, clamped to 1..5 as in HandleInputBegan.
        /// </summary>
        public override void HandleInputMove(TouchCollection touches)
        {
            int tCount = touches.Count;
            for (int i = 0; i < tCount; ++i)
            {
                TouchLocation touch = touches[i];

                // Moved.
                if (touch.State == TouchLocationState.Moved && touch.Id == m_iActiveTouchId)
                {
                    Vector2 p = touch.Position;
                    float x = MainApp.getInstance.getActualScreenHeight() - p.X;
                    Vector2 v = new Vector2(MainApp.getInstance.getActualScreenWidth() - p.X - m_fMinX, m_fMaxY - x);

                    int currentRating = m_iRating;

                    m_iRating = (int)(v.Y / m_fStarOffset);
                    if (m_iRating < 0)
                    {
                        m_iRating = 1;
                    }
                    else if (m_iRating > 4)
                    {
                        m_iRating = 5;
                    }
                    else
                    {
                        m_iRating += 1;
                    }

                    // Ensure the screen only gets updated when an action happens.
                    if (currentRating != m_iRating)
                    {
                        updateScreen();
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Ends tracking of the touch that set the rating; other releases are ignored.
        /// </summary>
        public override void HandleInputEnd(TouchCollection touches)
        {
            int tCount = touches.Count;
            for (int i = 0; i < tCount; ++i)
            {
                TouchLocation touch = touches[i];

                // Ended.
                if (touch.State == TouchLocationState.Released && touch.Id == m_iActiveTouchId)
                {
                    EngineManager.Instance.GetGameManager().soundMenuForward();

                    m_iActiveTouchId = -1;
                    break;
                }
            }
        }

        public override void HandleInputPersist(TouchCollection touches, ref bool bValid)
        {
        }

        /// <summary>
        /// Compares mirrored coordinates, screen width minus x1 and screen height minus y1, with
        /// the bounds; points on an edge count as inside.
        /// </summary>
        protected bool PointInside(float x1, float y1)
        {
            if (m_fMinX > MainApp.getInstance.getActualScreenWidth() - x1)
            {
                return false;
            }
            if (m_fMaxX < MainApp.getInstance.getActualScreenWidth() - x1)
            {
                return false;
            }
            if (m_fMinY > MainApp.getInstance.getActualScreenHeight() - y1)
            {
                return false;
            }
            if (m_fMaxY < MainApp.getInstance.getActualScreenHeight() - y1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only stores the image; stars change on the next updateScreen, which setRating triggers
        /// only when the rating changes.
        /// </summary>
        public void setEmptyImage(
            itlTexture pTexture,
            byte iSpriteSet,
            byte iSpriteId
            )
        {
            m_pStarEmptyTexture = pTexture;
            m_iStarEmptySpriteSet = iSpriteSet;
            m_iStarEmptySpriteId = iSpriteId;
        }
        public void setFullImage(
            itlTexture pTexture,
            byte iSpriteSet,
            byte iSpriteId
            )
        {
            m_pStarFullTexture = pTexture;
            m_iStarFullSpriteSet = iSpriteSet;
            m_iStarFullSpriteId = iSpriteId;
        }
        public void setHidden(bool bHidden)
        {
            this.m_bHidden = bHidden;
        }

        /// <summary>
        /// No range check: a rating above the star count shows every star full, and 0 or less shows
        /// every star empty.
        /// </summary>
        public void setRating(int iRating)
        {
            // Update rating.
            int currentRating = m_iRating;
            m_iRating = iRating;

            // Ensure the screen only gets updated when an action happens.
            if (currentRating != m_iRating)
            {
                updateScreen();
            }
        }
        public int getRating()
        {
            return m_iRating;
        }

        /*** INTERNAL FUNCTIONS ***/
        public void updateScreen()
        {
            // Star i is full when i+1 <= m_iRating; with rating 3 of 5, stars 0-2 are full and 3-4
            // empty.
            for (int i = 0; i < m_pStarImages.Count; ++i)
            {
                if (i + 1 <= m_iRating)
                {
                    m_pStarImages[i].setImage(m_pStarFullTexture, m_iStarFullSpriteSet, m_iStarFullSpriteId);
                }
                else
                {
                    m_pStarImages[i].setImage(m_pStarEmptyTexture, m_iStarEmptySpriteSet, m_iStarEmptySpriteId);
                }
            }
        }

    }
}
