/*
 * Implements a touch-driven HUD button on top of the image UI object, adding a second press-down
 * appearance and a hit area sized apart from the drawn image. Construction, either from parameters
 * or from a FileIO stream through LoadData, builds two parallel two-triangle quads: the base
 * render data and a press-down copy that shares its positions but keeps its own texture
 * coordinates and premultiplied color. The input handlers track the touches holding the button in
 * m_vPressDownIds and test each touch against the axis-aligned bounds that RebuildVerts and
 * SetupMinMax derive from the touch size, offset and rotation. Before invoking the Began, Move,
 * End, EndInside or EndOutside callbacks they store the touch coordinates, which the callbacks
 * read back through GetX and GetY. Render draws the press-down or the normal image depending on
 * that pressed set, overriding alpha and color only for the draw and restoring them afterwards.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;

namespace Escape
{
    public class itrUIObjectButton : itrUIObjectImage
    {
        /// <summary>
        /// The first four values choose an image state for setImage and setupTextureCoords, where
        /// only NORMAL and PRESS_DOWN have any effect. The last five select a callback slot in
        /// setEvent.
        /// </summary>
        public enum EventType
        {
            NORMAL                          = 0,
            PRESS_DOWN                      = 1,
            DEACTIVE                        = 2,
            COOLDOWN                        = 3,

            BEGAN                           = 4,
            MOVE                            = 5,
            END                             = 6,
            END_INSIDE                      = 7,    // Released inside the button
            END_OUTSIDE                     = 8,    // Released outside the button
        };

        /// <summary>
        /// Starts true, so a button that is built in code is live at once. LoadData and Load
        /// overwrite it through setEnable, which also scales the title alpha.
        /// </summary>
        private bool      m_bEnabled = true;
        /// <summary>
        /// Each of these flags is set true only when this button created the texture itself with
        /// itlTexture.createInstance. It is false when the texture came from the sprite library
        /// cache, from EngineManager.getImage or from a caller.
        /// </summary>
        private bool      m_bManageTextureCooldown;
        private bool      m_bManageTextureDeactive;
        private bool      m_bManageTexturePressDown;

        // Textures
        byte m_iPressDownSpriteId;
        /// <summary>
        /// Sprite set and sprite id for the press-down image. A value of 255 in either one makes
        /// setupTextureCoords and LoadData skip the press-down texture coordinates and the texture
        /// lookup.
        /// </summary>
        byte m_iPressDownSpriteSetId;
        bool m_bPressDownAnimated;
        itlAnimationInfo m_pPressDownAnimationInfo;
        /// <summary>
        /// Maps each sprite id of the press-down animation to its texture coordinates, one Vector2
        /// per vertex. setupTextureCoords fills it and Render copies the entry for the current
        /// frame into the press-down vertices.
        /// </summary>
        protected Dictionary<Byte, Vector2[]> m_pPressDownAnimCoordsDictionary;

        // If we don't have a texture, use font colors
        float m_fPressDownAlpha;
        float m_fPressDownRed;
        float m_fPressDownGreen;
        float m_fPressDownBlue;
        
        /// <summary>
        /// When true, a finger that slides onto the button without having pressed it there is added
        /// to the pressed set. When false, such a finger only fires the Began callback on each
        /// move.
        /// </summary>
        public  bool  m_bHighlightOnMove;
        
        /// <summary>
        /// Touches currently holding the button, matched by TouchLocation.Id. HandleInputBegan adds
        /// a touch only when the list is empty. HandleInputMove may add more touches and removes
        /// tracked touches that slide off, HandleInputEnd removes released touches, and ResetInput
        /// clears the list. Render and Update treat a non-empty list as pressed.
        /// </summary>
        List<TouchLocation> m_vPressDownIds;
        /// <summary>
        /// Set when a touch is captured. It is cleared when a tracked touch slides off, even if
        /// other touches remain, and when the last tracked touch is released. The textured branch
        /// of Render uses it to choose the press-down alpha.
        /// </summary>
        bool m_bHighlight;

        itlTexture  m_pTexturePressDown = null;

        // Callbacks
        FUNC_PTR m_functionCallbackBegan;       // pressed
        FUNC_PTR m_functionCallbackMove;        // moved over
        FUNC_PTR m_functionCallbackEnd;         // released
        FUNC_PTR m_functionCallbackEndInside;   // released on the button
        FUNC_PTR m_functionCallbackEndOutside;  // released off the button

        /// <summary>
        /// Axis-aligned bounds of the touch quad, including m_vOffset, recomputed by SetupMinMax.
        /// PointInside compares touches against them.
        /// </summary>
        protected float m_fMinX;
        protected float m_fMaxX;
        protected float m_fMinY;
        protected float m_fMaxY;

        /// <summary>
        /// Parallel to the base m_renderVertexData. RebuildVerts and setOffset copy positions into
        /// it, setupPrecision writes its texture coordinates, and setColor and setAlpha write its
        /// premultiplied color.
        /// </summary>
        protected VertexPositionColorTexture[] m_pPressDownRenderVertexData = new VertexPositionColorTexture[itrUIObjectImage.UI_IMAGE_VERTEX_COUNT];
        /// <summary>
        /// Hit-area size and offset. A zero touch size passed to createInstance falls back to the
        /// image dimensions. The offset is subtracted from the center in RebuildVerts, so an offset
        /// of (10, 0) moves the hit area 10 units toward negative X.
        /// </summary>
        private Vector2 m_vTouchSize;
        private Vector2 m_vTouchOffset;
        /// <summary>
        /// Touch quad corners in world space before m_vOffset is added, written by
        /// ConvertLocalToWorldTouch and read by SetupMinMax.
        /// </summary>
        protected Vector2[] m_worldTouchVertices = new Vector2[itrUIObjectImage.UI_IMAGE_VERTEX_COUNT];

        private int m_iTag;
        /// <summary>
        /// Touch coordinates stored just before a callback is invoked and read back through GetX
        /// and GetY. X is the screen height minus the touch X and Y is the touch Y; with a height
        /// of 480 and a touch at (100, 200) they become 380 and 200.
        /// </summary>
        private int m_iX;
        private int m_iY;

        public int Tag
        {
            get { return m_iTag; }
            set { m_iTag = value; }
        }

        // Hud UIObject Button
        // Constructor
        private itrUIObjectButton( itrHudView pParent ) : base( pParent )
        {
            
        }

        /// <summary>
        /// Uses the image dimensions as the hit area and applies no touch offset.
        /// </summary>
        public static itrUIObjectButton createInstance(itrHudView pParent, Vector2 dimensions, Vector2 center)
        {
            return createInstance(pParent, dimensions, center, dimensions, new Vector2(0, 0));
        }

        /// <summary>
        /// Uses a separate hit-area size with no touch offset. A touchSize of (0, 0) still falls
        /// back to the dimensions.
        /// </summary>
        public static itrUIObjectButton createInstance(itrHudView pParent, Vector2 dimensions, Vector2 center, Vector2 touchSize)
        {
            return createInstance(pParent, dimensions, center, touchSize, new Vector2(0, 0));
        }

        /// <summary>
        /// Sets dimensions, center, touch size and offset before RebuildVerts, because RebuildVerts
        /// builds the touch quad from m_vTouchSize and m_vCenter. The title text is centered on the
        /// button, and every vertex of both quads starts with the base color and alpha and a (0, 0)
        /// texture coordinate until an image is assigned with setImage.
        /// </summary>
        public static itrUIObjectButton createInstance(itrHudView pParent,Vector2 dimensions, Vector2 center, Vector2 touchSize, Vector2 touchOffset)
        {
            itrUIObjectButton pInstance = new itrUIObjectButton( pParent );
            if (pInstance == null) return null;

            // Essential Init Code
            pInstance.m_vDimensions = dimensions;
            pInstance.m_vCenter = center;
            if(touchSize.X == 0 && touchSize.Y == 0)
            {
                pInstance.m_vTouchSize = dimensions;
            }
            else
            {
                pInstance.m_vTouchSize = touchSize;
            }
            pInstance.m_vTouchOffset = touchOffset;
            pInstance.m_vPressDownIds = new List<TouchLocation>();
            pInstance.RebuildVerts();
            pInstance.m_pTitleText = itrUIObjectText.createInstance(itrUIObjectImage.TEXT_DEFAULT_MAX_CHARS, pParent);
            pInstance.m_pTitleText.setCenter(pInstance.m_vCenter.X, pInstance.m_vCenter.Y);
            pInstance.m_pTitleText.setAlignment(Font.Alignment.ALIGN_CENTER);
            pInstance.m_pTitleText.setTextAlignment(Font.TextAlignment.ALIGN_TEXT_CENTER);

            // get texture coords
            pInstance.m_pAnimCoordsDictionary = new Dictionary<byte, Vector2[]>();
            pInstance.m_pPressDownAnimCoordsDictionary = new Dictionary<byte, Vector2[]>();

            for (int a = 0; a < itrUIObjectImage.UI_IMAGE_VERTEX_COUNT; a++)
            {
                // setup default color for the button
                pInstance.m_renderVertexData[a].Color = new Color(pInstance.m_fRed, pInstance.m_fGreen, pInstance.m_fBlue, pInstance.m_fAlpha);
                pInstance.m_renderVertexData[a].TextureCoordinate = new Vector2(0, 0);

                // setup default color for the button
                pInstance.m_pPressDownRenderVertexData[a].Color = new Color(pInstance.m_fRed, pInstance.m_fGreen, pInstance.m_fBlue, pInstance.m_fAlpha);
                pInstance.m_pPressDownRenderVertexData[a].TextureCoordinate = new Vector2(0, 0);
            }

            return pInstance;
        }

        /// <summary>
        /// Creates the pressed-touch list and both coordinate dictionaries before LoadData runs.
        /// LoadData finishes with Update(0), which reads m_vPressDownIds.Count, and
        /// setupTextureCoords writes into m_pPressDownAnimCoordsDictionary, so neither may still be
        /// null at that point. Dimensions, center and touch data all come from the stream.
        /// </summary>
        public static itrUIObjectButton createInstance(FileIO pFile, itrHudView pParent)
        {
            itrUIObjectButton pInstance = new itrUIObjectButton(pParent);
            if (pInstance == null) return null;

            // Essential Init Code
            pInstance.m_vPressDownIds = new List<TouchLocation>();

            // get texture coords
            pInstance.m_pAnimCoordsDictionary = new Dictionary<byte, Vector2[]>();
            pInstance.m_pPressDownAnimCoordsDictionary = new Dictionary<byte, Vector2[]>();

            for (int a = 0; a < itrUIObjectImage.UI_IMAGE_VERTEX_COUNT; a++)
            {
                // setup default color for the button
                pInstance.m_renderVertexData[a].Color = new Color(pInstance.m_fRed, pInstance.m_fGreen, pInstance.m_fBlue, pInstance.m_fAlpha);
                pInstance.m_renderVertexData[a].TextureCoordinate = new Vector2(0, 0);

                // setup default color for the button
                pInstance.m_pPressDownRenderVertexData[a].Color = new Color(pInstance.m_fRed, pInstance.m_fGreen, pInstance.m_fBlue, pInstance.m_fAlpha);
                pInstance.m_pPressDownRenderVertexData[a].TextureCoordinate = new Vector2(0, 0);
            }

            pInstance.LoadData(pFile, pParent);
            return pInstance;
        }

        // Render this view object
        public override void Render(BasicEffect pEffect)
        {
            // The textured path needs a normal texture even to draw the press-down image. Without
            // a normal texture, the plain tinted quad is drawn instead. When m_bHidden is set, only the
            // title text is drawn.
            if (m_pTextureNormal != null && !m_bHidden)
            {
                // second, handle image button
                float renderAlpha = m_fAlpha;
                // Highlight wins and uses the press-down alpha. A disabled button with alpha above
                // 0.5 draws at half alpha, so 0.8 becomes 0.4, while one at 0.4 keeps 0.4.
                if (m_bHighlight == true)
                {
                    renderAlpha = m_fPressDownAlpha;
                } else if (m_bEnabled == true)
                {
                    renderAlpha = m_fAlpha;
                } else if (m_bEnabled == false && m_fAlpha <= 0.5f)
                {
                    renderAlpha = m_fAlpha;
                } else
                {
                    renderAlpha = m_fAlpha / 2;
                }
                // The stored alpha is kept so that each branch below can restore it after drawing.
                // setAlpha also rewrites the vertex colors, so without the restore the override
                // would persist into later frames.
                float originalAlpha = m_fAlpha;
                if (renderAlpha != m_fAlpha)
                {
                    // Update the alpha for this render pass
                    setAlpha(renderAlpha);
                }

                {
                    // Selects the press-down look from the pressed-touch list, not from
                    // m_bHighlight, so the image and the alpha can come from different flags right
                    // after a tracked touch slides off while another remains.
                    if (m_vPressDownIds.Count > 0)
                    {
                        // highlight
                        // render using pressdown
                        if(m_pTexturePressDown != null)
                        {
                            // setColor is overridden here, so the press-down tint reaches
                            // m_pPressDownRenderVertexData premultiplied by the current, possibly
                            // overridden, alpha.
                            pEffect.Texture = m_pTexturePressDown.m_texture;
                            float currentRed = m_fRed;
                            float currentGreen = m_fGreen;
                            float currentBlue = m_fBlue;
                            setColor(m_fPressDownRed, m_fPressDownGreen, m_fPressDownBlue);

                            // Set Animation Frame
                            if (m_bPressDownAnimated)
                            {
                                for (int a = 0; a < itrUIObjectImage.UI_IMAGE_VERTEX_COUNT; a++)
                                {
                                    // Copies the coordinates of the current press-down animation
                                    // frame, selected by the sprite id of
                                    // m_pPressDownAnimationInfo, which Update advances while the
                                    // button is held.
                                    m_pPressDownRenderVertexData[a].TextureCoordinate.X = m_pPressDownAnimCoordsDictionary[m_pPressDownAnimationInfo.iSpriteId][a].X;
                                    m_pPressDownRenderVertexData[a].TextureCoordinate.Y = m_pPressDownAnimCoordsDictionary[m_pPressDownAnimationInfo.iSpriteId][a].Y;
                                }
                            }
                            pEffect.CurrentTechnique.Passes[0].Apply();
                            {
                                // Draws two triangles from the first six vertices of the
                                // press-down quad with the texture and pass set just above.
                                MainApp.graphics.GraphicsDevice.DrawUserPrimitives<VertexPositionColorTexture>(PrimitiveType.TriangleList, m_pPressDownRenderVertexData, 0, 2);
                            }


                            if (renderAlpha != originalAlpha)
                            {
                                // Restore the alpha to the old value
                                setAlpha(originalAlpha);
                            }

                            // Restore the color on the original render
                            setColor(currentRed, currentGreen, currentBlue);
                        }
                        else
                        {
                            // With no press-down texture, the normal image and the normal vertex
                            // data are drawn tinted with the press-down color, so a press still
                            // shows visually.
                            pEffect.Texture = m_pTextureNormal.m_texture;
                            float currentRed = m_fRed;
                            float currentGreen = m_fGreen;
                            float currentBlue = m_fBlue;
                            setColor(m_fPressDownRed, m_fPressDownGreen, m_fPressDownBlue);

                            
                            // Set Animation Frame
                            if (m_bAnimated && m_pAnimCoordsDictionary.ContainsKey(m_pAnimationInfo.iSpriteId))
                            {
                                for (int a = 0; a < itrUIObjectImage.UI_IMAGE_VERTEX_COUNT; a++)
                                {
                                    // The ContainsKey guard leaves the previous texture
                                    // coordinates in place when the current sprite id has no
                                    // cached entry.
                                    m_renderVertexData[a].TextureCoordinate.X = m_pAnimCoordsDictionary[m_pAnimationInfo.iSpriteId][a].X;
                                    m_renderVertexData[a].TextureCoordinate.Y = m_pAnimCoordsDictionary[m_pAnimationInfo.iSpriteId][a].Y;
                                }
                            }

                            pEffect.CurrentTechnique.Passes[0].Apply();
                            {
                                MainApp.graphics.GraphicsDevice.DrawUserPrimitives<VertexPositionColorTexture>(PrimitiveType.TriangleList, m_renderVertexData, 0, 2);
                            }


                            if (renderAlpha != originalAlpha)
                            {
                                // Restore the alpha to the old value
                                setAlpha(originalAlpha);
                            }

                            // Restore the color on the original render
                            setColor(currentRed, currentGreen, currentBlue);
                        }
                    }
                    else
                    {
                        // no highlight
                        pEffect.Texture = m_pTextureNormal.m_texture;

                        // Set Animation Frame
                        if (m_bAnimated && m_pAnimCoordsDictionary.ContainsKey(m_pAnimationInfo.iSpriteId))
                        {
                            for (int a = 0; a < itrUIObjectImage.UI_IMAGE_VERTEX_COUNT; a++)
                            {
                                m_renderVertexData[a].TextureCoordinate.X = m_pAnimCoordsDictionary[m_pAnimationInfo.iSpriteId][a].X;
                                m_renderVertexData[a].TextureCoordinate.Y = m_pAnimCoordsDictionary[m_pAnimationInfo.iSpriteId][a].Y;
                            }
                        }


                        // The not-pressed path draws the normal quad with its own color, so only
                        // the alpha needs restoring afterwards.
                        pEffect.CurrentTechnique.Passes[0].Apply();
                        {
                            MainApp.graphics.GraphicsDevice.DrawUserPrimitives<VertexPositionColorTexture>(PrimitiveType.TriangleList, m_renderVertexData, 0, 2);
                        }


                        if (renderAlpha != originalAlpha)
                        {
                            // Restore the alpha to the old value
                            setAlpha(originalAlpha);
                        }
                    }
                }
 
            }
            else if (!m_bHidden)
            {
                // Runs when there is no normal texture. It draws the quad as flat vertex color,
                // using the press-down alpha and color while any touch is held.
                float renderAlpha = m_fAlpha;

                if(m_vPressDownIds.Count > 0)
                {
                    renderAlpha = m_fPressDownAlpha;
                }
                else if (m_bEnabled == true)
                {
                    renderAlpha = m_fAlpha;
                }
                else if (m_bEnabled == false && m_fAlpha > 0.5f)
                {
                    renderAlpha = m_fAlpha;
                }
                else
                {
                    renderAlpha = m_fAlpha / 2;
                }

                
               
                float originalAlpha = m_fAlpha;
                if (renderAlpha != m_fAlpha)
                {
                    // Update the alpha for this render pass
                    setAlpha(renderAlpha);
                }

                // store the original color
                float originalRed = m_fRed;
                float originalGreen = m_fGreen;
                float originalBlue = m_fBlue;
                if(m_vPressDownIds.Count > 0)
                {
                    setColor(m_fPressDownRed, m_fPressDownGreen, m_fPressDownBlue);
                }

                {
                    // Texturing is switched off only for this draw and switched back on, because
                    // the same BasicEffect is passed on to the title text and to later objects.
                    pEffect.TextureEnabled = false;
                    pEffect.Texture = null;
                    pEffect.CurrentTechnique.Passes[0].Apply();
                    {
                        MainApp.graphics.GraphicsDevice.DrawUserPrimitives<VertexPositionColorTexture>(PrimitiveType.TriangleList, m_renderVertexData, 0, 2);
                    }
                    pEffect.TextureEnabled = true;
                }
                if (renderAlpha != originalAlpha)
                {
                    // Restore the alpha to the old value
                    setAlpha(originalAlpha);
                }
                // restore color
                if(m_vPressDownIds.Count > 0)
                {
                    // The color is restored only when it was overridden, which is when the
                    // pressed-touch list is not empty. Nothing between the override and this check
                    // changes the list, so the two checks agree.
                    setColor(originalRed, originalGreen, originalBlue);
                }
            }
            // The title text is rendered in every case, including when m_bHidden is set.
            m_pTitleText.Render(pEffect);
        }

        /// <summary>
        /// The press-down animation advances only while a touch holds the button and the press-down
        /// image is animated, so it resumes from its last frame on the next press.
        /// </summary>
        public override void Update(float fTimeElapsed)
        {
            base.Update(fTimeElapsed);
            if (m_vPressDownIds.Count > 0 &&
                m_bPressDownAnimated == true)
            {
                if(m_pPressDownAnimationInfo != null)
                {
                    m_pPressDownAnimationInfo.Update();
                }
            }
        }

        /// <summary>
        /// Captures a touch only when the list of pressed touches is empty, so a second finger
        /// landing on an already held button is ignored. In that case bValid is left unchanged.
        /// </summary>
        public override void  HandleInputBegan( TouchCollection touches, ref bool bValid )
        {
            base.HandleInputBegan( touches, ref bValid );
            int iCount = touches.Count;
            for( int i = 0; i < iCount; ++i )
            {
                TouchLocation it = touches[i];
                if( it.State == TouchLocationState.Pressed )
                {
                    Vector2 touchLocation = it.Position;
                    // PointInside receives the touch Y as its first argument and the touch X as
                    // its second; see PointInside for how they are mapped onto the bounds.
                    if( !m_bHidden && m_bEnabled == true && PointInside( touchLocation.Y , touchLocation.X ) == true )
                    {
                        if(m_vPressDownIds.Count == 0)
                        {
                            m_vPressDownIds.Add(it);
                            m_bHighlight = true;
                            if (m_functionCallbackBegan != null)
                            {
                                m_iX = (int)(MainApp.getInstance.getActualScreenHeight() - touchLocation.X);
                                m_iY = (int)touchLocation.Y;
                                m_functionCallbackBegan.Invoke(this);
                            }
                            // bValid is set whether or not a Began callback exists, which tells
                            // the caller that this button consumed the press.
                            bValid = true;
                        }
                        
                    }
                }
            }
        }
        /// <summary>
        /// Handles moved touches: a touch over the button may join the pressed set and fires Move,
        /// while a tracked touch that leaves is dropped.
        /// </summary>
        public override void  HandleInputMove( TouchCollection touches )
        {
            base.HandleInputMove( touches );
            int iCount = touches.Count;
            for( int i = 0; i < iCount; ++i )
            {
                TouchLocation it = touches[i];
                if (it.State == TouchLocationState.Moved)
                {
                    Vector2 touchLocation = it.Position;

                    TouchLocation prevLoc;
                    if (it.TryGetPreviousLocation(out prevLoc))
                    {
                        if (touchLocation.X == prevLoc.Position.X && touchLocation.Y == prevLoc.Position.Y)
                        {
                            // A move with no change in position stops handling of the whole
                            // collection here, so touches after it in the collection are not
                            // looked at in this call.
                            return;
                        }
                    }

                    

                    if (!m_bHidden && m_bEnabled == true && PointInside(touchLocation.Y, touchLocation.X) == true)
                    {
                        bool alreadyExists = false;
                        int pressDownCount = m_vPressDownIds.Count;
                        for (int j = 0; j < pressDownCount; ++j)
                        {
                            if (it.Id == m_vPressDownIds[j].Id)
                            {
                                alreadyExists = true;
                                break;
                            }
                        }
                        // An untracked finger either joins the pressed set, which fires no Began,
                        // or, when m_bHighlightOnMove is off, fires Began on each such move
                        // without being tracked.
                        if (alreadyExists == false && m_bHighlightOnMove == true)
                        {
                            m_vPressDownIds.Add(it);
                            m_bHighlight = true;
                        }
                        else if(alreadyExists == false && m_functionCallbackBegan != null)
                        {
                            m_iX = (int)(MainApp.getInstance.getActualScreenHeight() - touchLocation.X);
                            m_iY = (int)touchLocation.Y;
                            m_functionCallbackBegan.Invoke(this);
                        }
                        // Move fires for every moved touch inside the active button, tracked or
                        // not.
                        if (m_functionCallbackMove != null)
                        {
                            m_iX = (int)(MainApp.getInstance.getActualScreenHeight() - touchLocation.X);
                            m_iY = (int)touchLocation.Y;
                            m_functionCallbackMove.Invoke(this);
                        }
                    }
                    else
                    {
                        // A tracked finger that slides off the button, or any finger moving while
                        // the button is disabled or m_bHidden is set, is dropped from the pressed set. End
                        // fires only when the last tracked finger leaves. End-outside is never
                        // invoked on this path.
                        int foundIndex = -1;
                        int pressDownCount = m_vPressDownIds.Count;
                        for (int j = 0; j < pressDownCount; ++j)
                        {
                            if (it.Id == m_vPressDownIds[j].Id)
                            {
                                foundIndex = j;
                                break;
                            }
                        }
                        if (foundIndex != -1)
                        {
                            m_vPressDownIds.RemoveAt(foundIndex);
                            if (m_vPressDownIds.Count == 0)
                            {
                                if (m_functionCallbackEnd != null)
                                {
                                    m_iX = (int)(MainApp.getInstance.getActualScreenHeight() - touchLocation.X);
                                    m_iY = (int)touchLocation.Y;
                                    m_functionCallbackEnd.Invoke(this);
                                }
                            }
                            // Highlight is cleared whenever a tracked touch is removed here, even
                            // if other tracked touches still hold the button.
                            m_bHighlight = false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Removes each released tracked touch. When the last one goes, End fires first and is then
        /// followed by at most one of EndInside and EndOutside.
        /// </summary>
        public override void  HandleInputEnd( TouchCollection touches )
        {
            base.HandleInputEnd( touches );
            int iCount = touches.Count;
            for( int i = 0; i < iCount; ++i )
            {
                TouchLocation it = touches[i];
                if (it.State == TouchLocationState.Released)
                {
                    Vector2 touchLocation = it.Position;
                    int foundIndex = -1;
                    int pressDownCount = m_vPressDownIds.Count;
                    for (int j = 0; j < pressDownCount; ++j)
                    {
                        if (it.Id == m_vPressDownIds[j].Id)
                        {
                            foundIndex = j;
                            break;
                        }
                    }
                    if (foundIndex != -1)
                    {
                        m_vPressDownIds.RemoveAt(foundIndex);
                        if (m_vPressDownIds.Count == 0)
                        {
                            if(m_functionCallbackEnd != null)
                            {
                                m_iX = (int)(MainApp.getInstance.getActualScreenHeight() - touchLocation.X);
                                m_iY = (int)touchLocation.Y;
                                m_functionCallbackEnd.Invoke(this);
                            }
                            // EndInside needs the button to be visible, enabled and under the
                            // release point. If the button is hidden or disabled but the point is
                            // still inside, neither EndInside nor EndOutside fires.
                            if( !m_bHidden && m_bEnabled == true && PointInside( touchLocation.Y , touchLocation.X ) == true )
                            {
                                if (m_functionCallbackEndInside != null)
                                {
                                    m_iX = (int)(MainApp.getInstance.getActualScreenHeight() - touchLocation.X);
                                    m_iY = (int)touchLocation.Y;
                                    m_functionCallbackEndInside.Invoke(this);
                                }
                            }
                            // End-outside follows instead when the release point has left the
                            // bounds.
                            else if (m_functionCallbackEndOutside != null && PointInside( touchLocation.Y , touchLocation.X ) == false)
                            {
                                m_iX = (int)(MainApp.getInstance.getActualScreenHeight() - touchLocation.X);
                                m_iY = (int)touchLocation.Y;
                                m_functionCallbackEndOutside.Invoke(this);
                            }
                        }
                    }
                    // This check also runs for released touches that were never tracked, which
                    // leaves highlight off whenever nothing holds the button.
                    if(m_vPressDownIds.Count == 0)
                    {
                        m_bHighlight = false;
                    }
                }
            }
        }
        /// <summary>
        /// Reports through bValid whether any moved touch lies over the visible, enabled button. It
        /// changes no state and invokes no callback.
        /// </summary>
        public override void  HandleInputPersist( TouchCollection touches, ref bool bValid )
        {
            int iCount = touches.Count;
            for( int i = 0; i < iCount; ++i )
            {
                TouchLocation it = touches[i];
                if (it.State == TouchLocationState.Moved)
                {
                    Vector2 touchLocation = it.Position;
                    if( !m_bHidden && m_bEnabled == true && PointInside( touchLocation.Y, touchLocation.X ) == true )
                    {
                        bValid = true;
                    }
                }
            }
        }
        /// <summary>
        /// Drops every tracked touch and the highlight without invoking End or any other callback.
        /// </summary>
        public override void ResetInput()
        {
            m_vPressDownIds.Clear();
            m_bHighlight = false;
        }
        /// <summary>
        /// These setters do not rebuild the touch quad. The new size or offset takes effect on the
        /// next RebuildVerts, for example from setPosition or LoadData.
        /// </summary>
        public void setTouchOffset(float x, float y)
        {
            m_vTouchOffset.X = x;
            m_vTouchOffset.Y = y;
        }
        public void setTouchSize(float x, float y)
        {
            m_vTouchSize.X = x;
            m_vTouchSize.Y = y;
        }
        public void setImage(itlTexture pTexture, EventType pEvent, byte iSpriteSet, byte iSpriteId)
        {
            setImage(pTexture, pEvent, iSpriteSet, iSpriteId, false);
        }
        /// <summary>
        /// Assigns an already loaded texture to the chosen state. The button does not own the
        /// texture afterwards, because the manage flag is set false. Animated images get a looping
        /// animation info created on first use, and the texture coordinates are rebuilt for that
        /// state. Other EventType values are ignored.
        /// </summary>
        public void setImage(itlTexture pTexture, EventType pEvent, byte iSpriteSet, byte iSpriteId, bool bAnimated)
        {
            if (pEvent == EventType.NORMAL)
            {
                if (m_bManageTexture == true)
                {
                    if (m_pTextureNormal != null)
                    {
                        m_pTextureNormal = null;
                    }
                }
                m_pTextureNormal = pTexture;
                m_bManageTexture = false;

                if (bAnimated)
                {
                    if (m_pAnimationInfo == null)
                    {
                        m_pAnimationInfo = itlAnimationInfo.createInstance(EngineManager.Instance.GetAnimationLibrary());
                    }
                    // ANIMATION_ALWAYS_LOOP is passed to the initializer, so the image animation
                    // keeps cycling instead of stopping on a frame.
                    m_pAnimationInfo.Init(iSpriteSet, iSpriteId, elvevioAnimationInfo.ePlayType.ANIMATION_ALWAYS_LOOP);
                }
                m_iSpriteSet = iSpriteSet;
                m_iSpriteId = iSpriteId;
                m_bAnimated = bAnimated;

                setupTextureCoords(EventType.NORMAL);
            }
            else if (pEvent == EventType.PRESS_DOWN)
            {
                if (m_bManageTexturePressDown == true)
                {
                    if (m_pTexturePressDown != null)
                    {
                        m_pTexturePressDown = null;
                    }
                }
                m_pTexturePressDown = pTexture;
                m_bManageTexturePressDown = false;

                if (bAnimated)
                {
                    if (m_pPressDownAnimationInfo == null)
                    {
                        m_pPressDownAnimationInfo = itlAnimationInfo.createInstance(EngineManager.Instance.GetAnimationLibrary());
                    }
                    m_pPressDownAnimationInfo.Init(iSpriteSet, iSpriteId, elvevioAnimationInfo.ePlayType.ANIMATION_ALWAYS_LOOP);
                }
                m_iPressDownSpriteSetId = iSpriteSet;
                m_iPressDownSpriteId = iSpriteId;
                m_bPressDownAnimated = bAnimated;
                setupTextureCoords(EventType.PRESS_DOWN);
            }
        }
        /// <summary>
        /// Loads an image by file hash, archive and compression flag with a non-animated sprite.
        /// </summary>
        public void setImage(UInt32 iFileHash, string pszArchive, bool bCompressed, EventType pEvent, byte iSpriteSet, byte iSpriteId)
        {
            setImage(iFileHash, pszArchive, bCompressed, pEvent, iSpriteSet, iSpriteId, false);
        }
        /// <summary>
        /// With an archive, NORMAL is delegated to the base class, while PRESS_DOWN looks up the
        /// texture and records ownership here. With a null archive, the texture reference for the
        /// state is dropped and only the sprite ids and the animated flag are kept.
        /// </summary>
        public void setImage(UInt32 iFileHash, string pszArchive, bool bCompressed, EventType pEvent, byte iSpriteSet, byte iSpriteId, bool bAnimated)
        {
            if (pszArchive != null)
            {
                if (pEvent == EventType.NORMAL)
                {
                    base.setImage(iFileHash, pszArchive, bCompressed, iSpriteSet, iSpriteId, bAnimated);

                }
                else if (pEvent == EventType.PRESS_DOWN)
                {
                    //subsequently, set the pressdown image
                    if (m_bManageTexturePressDown == true)
                    {
                        if (m_pTexturePressDown != null)
                        {
                            m_pTexturePressDown = null;
                        }
                    }

                    if (bAnimated)
                    {
                        if (m_pPressDownAnimationInfo == null)
                        {
                            m_pPressDownAnimationInfo = itlAnimationInfo.createInstance(EngineManager.Instance.GetAnimationLibrary());
                        }
                        m_pPressDownAnimationInfo.Init(iSpriteSet, iSpriteId, elvevioAnimationInfo.ePlayType.ANIMATION_ALWAYS_LOOP);

                        // Fix the texture underneath the hood
                        m_pPressDownAnimationInfo.iSpriteSetId = EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(iSpriteSet);

                        // Check to see if this texture has already been created
                        m_pTexturePressDown = EngineManager.Instance.GetSpriteLibrary().getTexture(m_pPressDownAnimationInfo.iSpriteSetId);
                        if (m_pTexturePressDown == null)
                        {
                            // Create a texture
                            m_pTexturePressDown = itlTexture.createInstance(
                                EngineManager.Instance.GetSpriteLibrary().getFileName(m_pPressDownAnimationInfo.iSpriteSetId),
                            EngineManager.Instance.g_szPakFile, bCompressed);
                            m_bManageTexturePressDown = true;
                        }
                        else
                        {
                            m_bManageTexturePressDown = false;
                        }
                    }
                    else if (iSpriteSet != 255 && iSpriteId != 255)
                    {
                        // Not a players animation, and this is a valid sprite id and spriteset id
                        m_pTexturePressDown = EngineManager.Instance.GetSpriteLibrary().getTexture(iSpriteSet);
                        if (m_pTexturePressDown == null)
                        {
                            m_pTexturePressDown = itlTexture.createInstance(EngineManager.Instance.GetSpriteLibrary().getFileName(iSpriteSet),
                                EngineManager.Instance.g_szPakFile,bCompressed);
                            m_bManageTexturePressDown = true;
                        }
                        else
                        {
                            m_bManageTexturePressDown = false;
                        }
                    }

                    m_iPressDownSpriteSetId = iSpriteSet;
                    m_iPressDownSpriteId = iSpriteId;
                    m_bPressDownAnimated = bAnimated;
                    setupTextureCoords(EventType.PRESS_DOWN);
                }
            }
            else
            {
                // With no archive, the texture reference is dropped in both branches, so the
                // button renders untextured or without a press-down image until another image is
                // set.
                if (pEvent == EventType.NORMAL)
                {
                    if (m_bManageTexture == true)
                    {
                        if (m_pTextureNormal != null)
                        {
                            m_pTextureNormal = null;
                        }
                    }
                    else
                    {
                        m_pTextureNormal = null;
                    }

                    m_iSpriteSet = iSpriteSet;
                    m_iSpriteId = iSpriteId;
                    m_bAnimated = bAnimated;

                    setupTextureCoords(EventType.NORMAL);
                }
                else if (pEvent == EventType.PRESS_DOWN)
                {
                    if (m_bManageTexturePressDown == true)
                    {
                        if (m_pTexturePressDown != null)
                        {
                            m_pTexturePressDown = null;
                        }
                    }
                    else
                    {
                        m_pTexturePressDown = null;
                    }

                    m_iPressDownSpriteSetId = iSpriteSet;
                    m_iPressDownSpriteId = iSpriteId;
                    m_bPressDownAnimated = bAnimated;
                    setupTextureCoords(EventType.PRESS_DOWN);
                }
            }

            
        }
        /// <summary>
        /// The title alpha is halved on disable and doubled on enable, but only when the state
        /// actually changes, so repeated calls with the same value do not compound. For example 0.8
        /// becomes 0.4 and then returns to 0.8.
        /// </summary>
        public void setEnable(bool enable)
        {
            if (m_bEnabled != enable)
            {
                if (enable == true)
                {
                    m_pTitleText.setAlpha(m_pTitleText.getAlpha() * 2.0f);
                }
                else
                {
                    m_pTitleText.setAlpha(m_pTitleText.getAlpha() / 2.0f);
                }
            }
            m_bEnabled = enable;
        }
        /// <summary>
        /// Stores the callback in the slot chosen by pEvent, and passing null clears that slot.
        /// Image-state values such as NORMAL or PRESS_DOWN fall to default and are ignored.
        /// </summary>
        public void setEvent( FUNC_PTR FunctionCallback, EventType pEvent )
        {
            switch(pEvent)
            {
                case EventType.BEGAN:
                    m_functionCallbackBegan = FunctionCallback;
                    break;
                case EventType.MOVE:
                    m_functionCallbackMove = FunctionCallback;
                    break;
                case EventType.END:
                    m_functionCallbackEnd = FunctionCallback;
                    break;
                case EventType.END_INSIDE:
                    m_functionCallbackEndInside = FunctionCallback;
                    break;
                case EventType.END_OUTSIDE:
                    m_functionCallbackEndOutside = FunctionCallback;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// After the base color is updated, the press-down RGB is premultiplied by the current
        /// alpha. With red 0.5 and alpha 0.5 the red byte is (byte)(0.25 * 255) = 63.
        /// </summary>
        public override void  setColor( float red, float green, float blue )
        {
            base.setColor( red, green, blue );

            // Update the color of the pressdown
            for (int a = 0; a < itrUIObjectImage.UI_IMAGE_VERTEX_COUNT; a++)
            {
                m_pPressDownRenderVertexData[a].Color.R = (byte)(m_fRed * m_fAlpha * 255);
                m_pPressDownRenderVertexData[a].Color.G = (byte)(m_fGreen * m_fAlpha * 255);
                m_pPressDownRenderVertexData[a].Color.B = (byte)(m_fBlue * m_fAlpha * 255);
            }
        }
        /// <summary>
        /// Writes the press-down alpha byte and then calls setColor, because the RGB bytes are
        /// premultiplied by alpha and must be recomputed whenever alpha changes.
        /// </summary>
        public override void  setAlpha( float alpha )
        {
            base.setAlpha( alpha );

            // Update the color of the pressdown
            for (int a = 0; a < itrUIObjectImage.UI_IMAGE_VERTEX_COUNT; a++)
            {
                m_pPressDownRenderVertexData[a].Color.A = (byte)(m_fAlpha * 255);
            }
            setColor(m_fRed, m_fGreen, m_fBlue);
        }
        public void setTextCenter(float x, float y)
        {
            m_pTitleText.setCenter(x, y);
        }
        public void setTitleFont(int iFont)
        {
            m_pTitleText.setFont(iFont);
        }

        /// <summary>
        /// Reads in this order: the base data, the press-down alpha and RGB, the sprite set and
        /// sprite ids stored as ints and cast to byte, the animated flag, and for animated images
        /// an animation info record. Then come the enabled flag, the touch size X and Y, the touch
        /// offset X and Y, and five callback ids for Began, Move, End, EndInside and EndOutside,
        /// resolved through the parent. Files must follow this exact order.
        /// </summary>
        public override void LoadData(FileIO pFile, itrHudView pParent)
        {
            // Vertex building stays off while the base data loads and is switched back on before
            // the single RebuildVerts at the end, once the touch size and offset have been read.
            m_bCalcVerts = false;
            base.LoadData( pFile, pParent );
            m_fPressDownAlpha = pFile.readFloat();
            m_fPressDownRed = pFile.readFloat();
            m_fPressDownGreen = pFile.readFloat();
            m_fPressDownBlue = pFile.readFloat();
            m_iPressDownSpriteSetId = (byte)pFile.readInt();
            m_iPressDownSpriteId = (byte)pFile.readInt();
            m_bPressDownAnimated = pFile.readBool();
            bool bCompressed = false;
            if (m_bPressDownAnimated)
            {
                // The animation info record is read from the stream at this point, so it sits
                // between the animated flag and the enabled flag in the file.
                m_pPressDownAnimationInfo = itlAnimationInfo.createInstance(pFile, EngineManager.Instance.GetAnimationLibrary());

                // Make sure the sprite set id is correct
                bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(m_pPressDownAnimationInfo.iSpriteSetId);

                // Check to see if this texture has already been created

                m_pTexturePressDown = EngineManager.Instance.GetSpriteLibrary().getTexture(m_pPressDownAnimationInfo.iSpriteSetId);
                // The texture lookup falls through three sources: the sprite library cache, then
                // EngineManager.getImage, then a new texture from the pak file. A new texture is
                // created only when the parent allows image loading; otherwise m_bImageLoaded is
                // cleared and no texture is assigned.
                if (m_pTexturePressDown == null)
                {
                    m_pTexturePressDown = EngineManager.Instance.getImage(m_pPressDownAnimationInfo.iSpriteSetId);

                    if (m_pTexturePressDown == null)
                    {

                        if (pParent.ShouldLoadImages)
                        {
                            // Create a texture
                            m_pTexturePressDown = itlTexture.createInstance(
                               EngineManager.Instance.GetSpriteLibrary().getFileName(m_pPressDownAnimationInfo.iSpriteSetId),
                            EngineManager.Instance.g_szPakFile, bCompressed);
                            m_bManageTexturePressDown = true;
                        }
                        else
                        {
                            m_bManageTexturePressDown = false;
                            m_bImageLoaded = false;
                        }
                    }
                    else
                    {
                        m_bManageTexturePressDown = false;
                    }

                }
                else
                {
                    m_bManageTexturePressDown = false;
                }
            }
            else
            {
                // Either press-down id at 255 means no texture is looked up and
                // m_pTexturePressDown stays unset.
                if (m_iPressDownSpriteSetId == 255 || m_iPressDownSpriteId == 255)
                {

                }
                else
                {
                    bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(m_iPressDownSpriteSetId);
                    m_pTexturePressDown = EngineManager.Instance.GetSpriteLibrary().getTexture(m_iPressDownSpriteSetId);
                    if (m_pTexturePressDown == null)
                    {
                        m_pTexturePressDown = EngineManager.Instance.getImage(m_iPressDownSpriteSetId);
                        if (m_pTexturePressDown == null)
                        {
                            if (pParent.ShouldLoadImages)
                            {
                                m_pTexturePressDown = itlTexture.createInstance(EngineManager.Instance.GetSpriteLibrary().getFileName(m_iPressDownSpriteSetId),
                            EngineManager.Instance.g_szPakFile, bCompressed);
                                m_bManageTexturePressDown = true;
                            } else
                            {
                                m_bManageTexturePressDown = false;
                                m_bImageLoaded = false;
                            }
                        }
                        else
                        {
                            m_bManageTexturePressDown = false;
                        }
                    }
                    else
                    {
                        m_bManageTexturePressDown = false;
                    }
                }
            }

            

            setupTextureCoords(EventType.PRESS_DOWN);
            // Goes through setEnable so that a disabled button also halves its title alpha,
            // starting from the default enabled state.
            setEnable(pFile.readBool());
            
            m_vTouchSize.X = pFile.readFloat();
            m_vTouchSize.Y = pFile.readFloat();
            m_vTouchOffset.X = pFile.readFloat();
            m_vTouchOffset.Y = pFile.readFloat();

            setEvent( m_pParent.getFunction( pFile.readInt() ), EventType.BEGAN);
            setEvent( m_pParent.getFunction( pFile.readInt() ), EventType.MOVE);
            setEvent( m_pParent.getFunction( pFile.readInt() ), EventType.END);
            setEvent( m_pParent.getFunction( pFile.readInt() ), EventType.END_INSIDE);
            setEvent( m_pParent.getFunction( pFile.readInt() ), EventType.END_OUTSIDE);
            m_bCalcVerts = true;
            RebuildVerts();
            // A zero-time update right after loading runs the base update and the press-down
            // animation step with no elapsed time.
            Update(0);
        }

        public override eUIObjectType getType()
        {
            return eUIObjectType.UI_TYPE_BUTTON;
        }

        /*
         * Setters & Getters.
         */
        public bool GetIsHighlighted()
        {
            return m_bHighlight;
        }
        /// <summary>
        /// These bounds include m_vOffset and are in the same mapped space that PointInside tests
        /// touches against.
        /// </summary>
        public float GetMinX()
        {
            return m_fMinX;
        }
        public float GetMinY()
        {
            return m_fMinY;
        }
        public float GetMaxX()
        {
            return m_fMaxX;
        }
        public float GetMaxY()
        {
            return m_fMaxY;
        }
        /// <summary>
        /// NORMAL goes to the base overload. PRESS_DOWN fills either the per-sprite coordinate
        /// cache for an animated image or the press-down vertex coordinates for a single sprite.
        /// </summary>
        protected void setupTextureCoords(EventType pEvent)
        {
            if (pEvent == EventType.NORMAL)
            {
                setupTextureCoords();
            }
            else if (pEvent == EventType.PRESS_DOWN)
            {
                if (m_bPressDownAnimated == true)
                {
                    if (m_pPressDownAnimationInfo.m_iAnimationId == 255 || m_pPressDownAnimationInfo.m_iAnimationSetId == 255)
                    {
                        return;
                    }
                    Vector2[] pFrameUV = null;
                    // The cache is cleared first, so coordinates from an earlier press-down image
                    // never survive a rebuild.
                    ClearAnimationSpriteCoords(EventType.PRESS_DOWN);
                    byte frameCount = EngineManager.Instance.GetAnimationLibrary().getFrameCount(m_pPressDownAnimationInfo.m_iAnimationSetId, m_pPressDownAnimationInfo.m_iAnimationId);
                    // Steps through every frame to find its sprite id. Frames that share a sprite
                    // id are computed and stored only once.
                    for (byte i = 0; i < frameCount; ++i)
                    {
                        {
                            m_pPressDownAnimationInfo.m_iAnimationFrame = i;
                        }

                        pFrameUV = null;
                        {
                            // Check to see if the sprite data already exists
                            if (m_pPressDownAnimCoordsDictionary.ContainsKey(m_pPressDownAnimationInfo.getSpriteId()) == false)
                            {
                                // setupPrecision writes the frame's coordinates into the
                                // press-down vertices, and they are copied out here into a new
                                // array for the cache. After the loop, the vertices hold the
                                // coordinates of the last newly cached sprite.
                                setupPrecision(m_u1, m_u2, m_v1, m_v2, m_pPressDownAnimationInfo.iSpriteSetId,
                                    m_pPressDownAnimationInfo.getSpriteId(), EventType.PRESS_DOWN);
                                pFrameUV = new Vector2[itrUIObjectImage.UI_IMAGE_VERTEX_COUNT];
                                for (int a = 0; a < itrUIObjectImage.UI_IMAGE_VERTEX_COUNT; a++)
                                {
                                    pFrameUV[a] = new Vector2(m_pPressDownRenderVertexData[a].TextureCoordinate.X, m_pPressDownRenderVertexData[a].TextureCoordinate.Y);
                                }
                                m_pPressDownAnimCoordsDictionary.Add(m_pPressDownAnimationInfo.getSpriteId(), pFrameUV);
                            }
                        }
                    }
                    // The frame index is rewound so that playback starts from the first frame
                    // after the scan.
                    m_pPressDownAnimationInfo.m_iAnimationFrame = 0;
                }
                else
                {
                    if (m_iPressDownSpriteSetId == 255 || m_iPressDownSpriteId == 255)
                    {
                        return;
                    }
                    // A static press-down image uses the base m_u1, m_u2, m_v1 and m_v2 range
                    // mapped into the sprite's area of the texture.
                    setupPrecision(m_u1, m_u2, m_v1, m_v2, m_iPressDownSpriteSetId, m_iPressDownSpriteId, EventType.PRESS_DOWN);
                }
            }
            else
            {
                // Invalid state
            }

            
        }
        /// <summary>
        /// Maps each corner through u * scale + transform, using the per-sprite scale and transform
        /// of the sprite set. For example u1 = 0 and u2 = 1 with scale 0.25 and transform 0.5 give
        /// U values from 0.5 to 0.75. NORMAL is handed to the base overload.
        /// </summary>
        protected void setupPrecision(float u1, float u2, float v1, float v2, byte iSpriteSet, byte iSpriteId, EventType pEvent)
        {
            elvevioSpriteLibrary pSprites = EngineManager.Instance.GetSpriteLibrary();
            elvevioSpriteSetData spritedata = pSprites.getSpriteSet(iSpriteSet);
            float scale_u = spritedata.getScaleU(iSpriteId);
            float scale_v = spritedata.getScaleV(iSpriteId);
            float transform_u = spritedata.getTransformU(iSpriteId);
            float transform_v = spritedata.getTransformV(iSpriteId);

            Vector2 topLeft         = new Vector2(u1 * scale_u + transform_u, v2 * scale_v + transform_v);
            Vector2 bottomLeft      = new Vector2(u1 * scale_u + transform_u, v1 * scale_v + transform_v);
            Vector2 bottomRight     = new Vector2(u2 * scale_u + transform_u, v1 * scale_v + transform_v);
            Vector2 topRight        = new Vector2(u2 * scale_u + transform_u, v2 * scale_v + transform_v);
            
            if (pEvent == EventType.NORMAL)
            {
                setupPrecision(u1, u2, v1, v2, iSpriteSet, iSpriteId);
            }
            else
            {
                // Six vertices make two triangles sharing the top-left to bottom-right diagonal:
                // top-left, bottom-left, bottom-right, then top-left, bottom-right, top-right.
                m_pPressDownRenderVertexData[0].TextureCoordinate.X = topLeft.X;
                m_pPressDownRenderVertexData[0].TextureCoordinate.Y = topLeft.Y;

                m_pPressDownRenderVertexData[1].TextureCoordinate.X = bottomLeft.X;
                m_pPressDownRenderVertexData[1].TextureCoordinate.Y = bottomLeft.Y;

                m_pPressDownRenderVertexData[2].TextureCoordinate.X = bottomRight.X;
                m_pPressDownRenderVertexData[2].TextureCoordinate.Y = bottomRight.Y;

                m_pPressDownRenderVertexData[3].TextureCoordinate.X = topLeft.X;
                m_pPressDownRenderVertexData[3].TextureCoordinate.Y = topLeft.Y;

                m_pPressDownRenderVertexData[4].TextureCoordinate.X = bottomRight.X;
                m_pPressDownRenderVertexData[4].TextureCoordinate.Y = bottomRight.Y;

                m_pPressDownRenderVertexData[5].TextureCoordinate.X = topRight.X;
                m_pPressDownRenderVertexData[5].TextureCoordinate.Y = topRight.Y;
            }
        }
        /// <summary>
        /// Builds the hit quad from m_vTouchSize rather than the image dimensions, converts it to
        /// world space and recomputes the touch bounds. After that the base class builds the render
        /// data, and the press-down quad takes its X and Y positions.
        /// </summary>
        protected override void RebuildVerts()
        {
            float halfWidth = m_vTouchSize.X * 0.5f;
            float halfHeight = m_vTouchSize.Y * 0.5f;

            Vector2 bottomLeft = new Vector2(-halfWidth, -halfHeight);
            Vector2 topLeft = new Vector2(-halfWidth, halfHeight);
            Vector2 topRight = new Vector2(halfWidth, halfHeight);
            Vector2 bottomRight = new Vector2(halfWidth, -halfHeight);

            m_localVertices[0] = bottomLeft;
            m_localVertices[1] = topRight;
            m_localVertices[2] = topLeft;

            m_localVertices[3] = bottomLeft;
            m_localVertices[4] = bottomRight;
            m_localVertices[5] = topRight;


            int iRotation = 0;
            float fAngle = m_fRotatedAngle;
            // The rotation is snapped to a multiple of a quarter turn by truncation, so the bounds
            // stay axis-aligned. An angle of 2.0 gives 2.0 / 1.5708 = 1.27, which truncates to 1
            // and becomes 1.5708. An angle of -2.0 truncates to -1.
            iRotation = (int)(fAngle / MathHelper.PiOver2);
            fAngle = MathHelper.PiOver2 * iRotation;

            // The touch corners are computed from m_localVertices before base.RebuildVerts runs,
            // centered on the button center minus the touch offset. A center of (100, 50) with an
            // offset of (10, 0) gives (90, 50).
            ConvertLocalToWorldTouch(m_vCenter - m_vTouchOffset, fAngle);
            SetupMinMax();

            // Continue builing the render data
            base.RebuildVerts();

            
            // Copy the vertex data to the pressdown data
            for (int i = 0; i < itrUIObjectImage.UI_IMAGE_VERTEX_COUNT; ++i)
            {
                // Only X and Y are copied, so the press-down Z keeps whatever value it already
                // had.
                m_pPressDownRenderVertexData[i].Position.X = m_renderVertexData[i].Position.X;
                m_pPressDownRenderVertexData[i].Position.Y = m_renderVertexData[i].Position.Y;
            }
        }
        /// <summary>
        /// Rotates each local vertex about the origin by fRadAngle and then adds vPosition. At
        /// angle 0, local (-20, -10) with position (90, 50) becomes (70, 40).
        /// </summary>
        public void ConvertLocalToWorldTouch(Vector2 vPosition, float fRadAngle)
        {
            physMat22 rotation = new physMat22(fRadAngle);
            physXForm transform = new physXForm(Vector2.Zero, ref rotation);
            Vector2 v = new Vector2(0, 0);
            for (int i = 0; i < itrUIObjectImage.UI_IMAGE_VERTEX_COUNT; ++i)
            {
                v = vPosition + MathUtils.physMul(ref transform, new Vector2(m_localVertices[i].X, m_localVertices[i].Y));
                m_worldTouchVertices[i] = v;
            }
        }
        /// <summary>
        /// Moving the button also recenters its title and rebuilds both the touch bounds and the
        /// render vertices.
        /// </summary>
        public override void setPosition(Vector2 vPos)
        {
            m_vCenter = vPos;
            m_pTitleText.setCenter(m_vCenter.X, m_vCenter.Y);
            RebuildVerts();
        }
        /// <summary>
        /// Positions both quads at their world vertices plus the offset, without a full rebuild.
        /// The touch bounds are then recomputed so that hit-testing follows the offset.
        /// </summary>
        public override void setOffset(Vector2 vOffset)
        {
            m_vOffset = vOffset;
            for (int a = 0; a < itrUIObjectImage.UI_IMAGE_VERTEX_COUNT; ++a)
            {
                m_renderVertexData[a].Position = new Vector3(m_worldVertices[a].X + m_vOffset.X, m_worldVertices[a].Y + m_vOffset.Y, 0.0f);
                m_pPressDownRenderVertexData[a].Position = new Vector3(m_worldVertices[a].X + m_vOffset.X, m_worldVertices[a].Y + m_vOffset.Y, 0.0f);
            }
            SetupMinMax();
            SetupRenderMinMax();
        }
        /// <summary>
        /// Takes the smallest and largest X and Y over all touch vertices, each shifted by
        /// m_vOffset. A 40 by 20 touch area at (90, 50) with offset (5, 0) gives X from 75 to 115
        /// and Y from 40 to 60.
        /// </summary>
        protected void SetupMinMax()
        {
            Vector2 vector = m_worldTouchVertices[0] + m_vOffset;
            m_fMinX = vector.X;
            m_fMaxX = vector.X;
            m_fMinY = vector.Y;
            m_fMaxY = vector.Y;
            for (int i = 1; i < itrUIObjectImage.UI_IMAGE_VERTEX_COUNT; ++i)
            {
                vector = m_worldTouchVertices[i] + m_vOffset;
                if (vector.X < m_fMinX)
                {
                    m_fMinX = vector.X;
                }
                if (vector.X > m_fMaxX)
                {
                    m_fMaxX = vector.X;
                }
                if (vector.Y < m_fMinY)
                {
                    m_fMinY = vector.Y;
                }
                if (vector.Y > m_fMaxY)
                {
                    m_fMaxY = vector.Y;
                }
            }

        }

        /// <summary>
        /// Any value other than NORMAL clears the press-down coordinate cache.
        /// </summary>
        protected void ClearAnimationSpriteCoords(EventType pEvent)
        {
            if (pEvent == EventType.NORMAL)
            {
                ClearAnimationSpriteCoords();
            }
            else
            {
                m_pPressDownAnimCoordsDictionary.Clear();
            }
        }
        /// <summary>
        /// Mirrors both values before testing them against the bounds. With a screen 800 wide and
        /// 480 high, a touch at (100, 200) is passed as x1 = 200 and y1 = 100. The test then checks
        /// 800 - 200 = 600 against MinX to MaxX and 480 - 100 = 380 against MinY to MaxY, and edges
        /// count as inside.
        /// </summary>
        private bool PointInside(float x1, float y1)
        {
            if (m_fMinX > (MainApp.getInstance.getActualScreenWidth() - x1))
            {
                return false;
            }
            if (m_fMaxX < (MainApp.getInstance.getActualScreenWidth() - x1))
            {
                return false;
            }
            if (m_fMinY > (MainApp.getInstance.getActualScreenHeight() - y1))
            {
                return false;
            }
            if (m_fMaxY < (MainApp.getInstance.getActualScreenHeight() - y1))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Return the coordinates stored for the most recent callback. They change only when a
        /// callback is about to be invoked.
        /// </summary>
        public int GetX()
        {
            return m_iX;
        }
        public int GetY()
        {
            return m_iY;
        }

        public override void SaveSize(ref uint iSize)
        {
            iSize += 1;         // Enabled
            iSize += 1;         // Is highlighted
        }
        public override void Save(FileIO pFile)
        {
            base.Save(pFile);
            pFile.writeBool(m_bEnabled);
        }
        /// <summary>
        /// Reads the enabled flag right after the base data, in the same order Save writes it.
        /// Using setEnable keeps the title alpha consistent with the restored state.
        /// </summary>
        public override void Load(FileIO pFile)
        {
            base.Load(pFile);
            setEnable(pFile.readBool());
        }
    };
}
