/*
 * A tappable text field: a text object and a gray placeholder drawn over the same frame, with a
 * hit area built from six vertices. A touch that presses inside, does not move, and is released
 * inside calls Guide.BeginShowKeyboardInput. The static KeyboardCallback then stores the typed
 * text cut to m_iMaxChars, hides or restores the placeholder and notifies m_pCallback.
 * RebuildVerts derives the vertices from the dimensions, the center and a rotation snapped to
 * quarter turns. SetupMaxMin turns those vertices plus the offset into the axis-aligned bounds
 * that PointInside tests, so any move, rotation or offset must refresh them.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;


namespace Escape
{
    public class itrUIObjectTextBox : itrBaseUIObject
    {

        /// <summary>
        /// Six corners forming two triangles that cover the box: RebuildVerts fills the local set,
        /// and ConvertLocalToWorld fills the world set.
        /// </summary>
        protected Vector2[] m_localVertices = new Vector2[6];
        protected Vector2[] m_worldVertices = new Vector2[6];

        /// <summary>
        /// Inclusive axis-aligned hit bounds in world space, offset included, recomputed by
        /// SetupMaxMin.
        /// </summary>
        float m_fMinX;
        float m_fMaxX;
        float m_fMinY;
        float m_fMaxY;

        bool m_bEnabled = true;

        itrUIObjectText m_pText = null;

        string m_sTitle = "";
        itrUIObjectText m_pDefaultText = null;
        /// <summary>
        /// Starting text of the keyboard dialog, which becomes the last accepted entry after each
        /// input; it is separate from the placeholder object m_pDefaultText.
        /// </summary>
        string m_sDefaultText = "";

        string m_sDescriptionText = "";

        /// <summary>
        /// KeyboardCallback keeps at most this many characters of the typed input.
        /// </summary>
        int m_iMaxChars = 25;

        /// <summary>
        /// Id of the touch that pressed inside the box, or -1 when no tap is pending.
        /// </summary>
        int m_iActiveTouchId = -1;

        /// <summary>
        /// Set when the keyboard dialog opens and cleared in KeyboardCallback.
        /// </summary>
        bool m_bKeyboardVisible = false;

        /// <summary>
        /// Optional. When set, it receives the current text each time the keyboard closes, even
        /// when the dialog returned null.
        /// </summary>
        public itrUIObjectTextBoxDelegate m_pCallback = null;

        //class has to be in the subclass for the statics below to work
        private class TextBoxState
        {
            /// <summary>
            /// KeyboardCallback is static, so the box reaches it through this async state object.
            /// </summary>
            public itrUIObjectTextBox m_pTextBox;
        }

        //do not allow the construction without a parent
        private itrUIObjectTextBox(itrHudView pParent)
            : base( pParent)
        {
            // needed for the static call to AddSubview() in the factory method below...which will fail on a null parent
        }

        public static itrUIObjectTextBox createInstance(itrHudView pParent, int iMaxChars, Vector2 vDimensions, Vector2 vCenter)
        {
            itrUIObjectTextBox pNew = new itrUIObjectTextBox(pParent);

            if (pNew == null)
            {
                return null;
            }

            // The text and its gray placeholder share frame, center and font, so the placeholder
            // sits exactly where typed text appears; setText and KeyboardCallback hide it whenever
            // there is text.
            pNew.m_pText = itrUIObjectText.createInstance(iMaxChars, pParent);

            // set the text that we're going to display
            pNew.m_pText.setAlignment(Font.Alignment.ALIGN_CENTER);
            pNew.m_pText.setTextAlignment(Font.TextAlignment.ALIGN_TEXT_CENTER);

            pNew.m_pText.setFrame(vDimensions.X, vDimensions.Y);
            pNew.m_pText.setCenter(vCenter.X, vCenter.Y);
            pNew.m_pText.setFont(FontConstants.FONT_VERDANA20);

            pNew.m_pDefaultText = itrUIObjectText.createInstance(iMaxChars, pParent);
            
            // set the text that we're going to display
            pNew.m_pDefaultText.setAlignment(Font.Alignment.ALIGN_CENTER);
            pNew.m_pDefaultText.setTextAlignment(Font.TextAlignment.ALIGN_TEXT_CENTER);

            pNew.m_pDefaultText.setFrame(vDimensions.X, vDimensions.Y);
            pNew.m_pDefaultText.setCenter(vCenter.X, vCenter.Y);
            pNew.m_pDefaultText.setColor(.7f, .7f, .7f);
            pNew.m_pDefaultText.setFont(FontConstants.FONT_VERDANA20);


            // Dimensions and center must be stored before RebuildVerts, which builds the hit area
            // from them.
            pNew.m_vDimensions = vDimensions;
            pNew.m_vCenter = vCenter;
            

            pNew.m_iMaxChars = iMaxChars;

            pNew.RebuildVerts();

            return pNew;
        }

        public override eUIObjectType getType()
        {
            return eUIObjectType.UI_TYPE_TEXTBOX;
        }

        /// <summary>
        /// Called every cycle.
        /// </summary>
        public override void Update(float fTimeElapsed)
        {
            if (m_bKeyboardVisible)
            {
                KeyboardState pKeyboard = Keyboard.GetState();
            }
           
        }

        public override void Render(BasicEffect pEffect)
        {
            base.Render(pEffect);

            m_pText.Render(pEffect);
            m_pDefaultText.Render(pEffect);
        }

        public override void HandleInputBegan(TouchCollection touches, ref bool bValid)
        {
            base.HandleInputBegan(touches, ref bValid);

            // Only newly pressed touches count; if several press inside in one frame, the last one
            // becomes the tracked touch.
            int iTouches = touches.Count;
            for (int touch = 0; touch < iTouches; touch++)
            {
                TouchLocation pLocation = touches[touch];
                if (pLocation.State == TouchLocationState.Pressed)
                {
                    Vector2 vPoint = new Vector2(pLocation.Position.X, pLocation.Position.Y);
                    // PointInside receives the touch's Y as its x and the touch's X as its y, then
                    // mirrors both against the screen size.
                    if (!isHidden() && m_bEnabled && PointInside(vPoint.Y, vPoint.X))
                    {
                        bValid = true;
                        m_iActiveTouchId = pLocation.Id;
                    }
                }
            }
        }

        public override void HandleInputMove(TouchCollection touches)
        {
            base.HandleInputMove(touches);


            int iTouches = touches.Count;
            for (int touch = 0; touch < iTouches; touch++)
            {
                TouchLocation pLocation = touches[touch];
                TouchLocation pLocationPrev;
                if (pLocation.State == TouchLocationState.Moved)
                {
                    // Any change in position of the tracked touch cancels the tap, so a drag
                    // across the box never opens the keyboard; other touches are ignored.
                    if (m_iActiveTouchId == pLocation.Id && pLocation.TryGetPreviousLocation(out pLocationPrev))
                    {
                        if (pLocation.Position.X != pLocationPrev.Position.X ||
                            pLocation.Position.Y != pLocationPrev.Position.Y)
                        {
                            m_iActiveTouchId = -1;
                        }
                    }
                }

            }

        }
        public override void HandleInputEnd(TouchCollection touches)
        {
            base.HandleInputEnd(touches);

            int iTouches = touches.Count;
            for (int touch = 0; touch < iTouches; touch++)
            {
                TouchLocation pLocation = touches[touch];
                // The keyboard opens only when the touch that began inside is released while still
                // inside, and only if the box is visible and enabled.
                if (pLocation.State == TouchLocationState.Released && pLocation.Id == m_iActiveTouchId)
                {
                    Vector2 vPoint = new Vector2(pLocation.Position.X, pLocation.Position.Y);
                    if (!isHidden() && m_bEnabled && PointInside(vPoint.Y, vPoint.X))
                    {
                        TextBoxState pState = new TextBoxState();
                        pState.m_pTextBox = this;
                        // The dialog is asynchronous: this call returns at once, and
                        // KeyboardCallback later receives pState.
                        Guide.BeginShowKeyboardInput(PlayerIndex.One, m_sTitle, m_sDescriptionText, m_sDefaultText, new AsyncCallback(KeyboardCallback), pState);
                        m_bKeyboardVisible = true;   

                        m_iActiveTouchId = -1;
                    }
                }

            }

        }

        /// <summary>
        /// Held touches are ignored; the tap is decided entirely on press, move and release.
        /// </summary>
        public override void HandleInputPersist(TouchCollection touches, ref bool bValid)
        {

        }

        bool PointInside(float x1, float y1)
        {
            // Tests the mirrored point: on a 480 by 800 screen, a touch at (300, 100) arrives as
            // x1 = 100 and y1 = 300, so the point checked against the bounds is (380, 500).
            if (m_fMinX <= (MainApp.getInstance.getActualScreenWidth() - x1) && m_fMaxX >= (MainApp.getInstance.getActualScreenWidth() - x1))
            {
                if (m_fMinY <= (MainApp.getInstance.getActualScreenHeight() - y1) && m_fMaxY >= (MainApp.getInstance.getActualScreenHeight() - y1))
                {
                    return true;
                }
            }
            return false;
        }


        public static void KeyboardCallback(IAsyncResult result)
        {
            TextBoxState pState = (TextBoxState) result.AsyncState;

            // Only a completed result is read; EndShowKeyboardInput finishes the call started in
            // HandleInputEnd.
            if ( result.IsCompleted)
            {
                String sInput = Guide.EndShowKeyboardInput(result);
                
                // A null result leaves the text and placeholder unchanged. Otherwise, with a limit
                // of 25, a 30-character entry keeps its first 25 characters.
                if (sInput != null) {
                    //only assign up to the maximum number of characters
                    pState.m_pTextBox.m_pText.setText(sInput.Substring(0, Math.Min(pState.m_pTextBox.m_iMaxChars, sInput.Length)));
                    // Storing the accepted text here pre-fills the next keyboard dialog with it.
                    pState.m_pTextBox.m_sDefaultText = pState.m_pTextBox.m_pText.getString();
                    pState.m_pTextBox.m_pDefaultText.setHidden(true);
                }

                pState.m_pTextBox.m_bKeyboardVisible = false;

                // The delegate runs before the placeholder check below, with the current text
                // whether or not new input arrived.
                if (pState.m_pTextBox.m_pCallback != null)
                {
                    pState.m_pTextBox.m_pCallback.onKeyboardClosed(pState.m_pTextBox, pState.m_pTextBox.m_pText.getString());
                }

                //if there is no text, show the default string again
                if (String.IsNullOrEmpty(pState.m_pTextBox.m_pText.getString()))
                {
                    pState.m_pTextBox.m_pDefaultText.setHidden(false);
                }
            }
        }

        public void SetupMaxMin()
        {
            // Starts from vertex 0 and widens over the other five. Because the offset is added
            // here, setOffset only needs this call and not RebuildVerts.
            Vector2 vPointOne = m_worldVertices[0] + m_vOffset;
            m_fMinX = vPointOne.X;
            m_fMaxX = vPointOne.X;
            m_fMinY = vPointOne.Y;
            m_fMaxY = vPointOne.Y;
            
            for (int i = 1; i < 6; i++)
            {
                Vector2 vPoint = m_worldVertices[i] + m_vOffset;
                if (vPoint.X < m_fMinX)
                {
                    m_fMinX = vPoint.X;
                }
                if (vPoint.X > m_fMaxX)
                {
                    m_fMaxX = vPoint.X;
                }
                if (vPoint.Y < m_fMinY)
                {
                    m_fMinY = vPoint.Y;
                }
                if (vPoint.Y > m_fMaxY)
                {
                    m_fMaxY = vPoint.Y;
                }
            }

        }

        /// <summary>
        /// Text Object
        /// </summary>
        public void setAlignment(Font.Alignment alignment)
        {
            m_pText.setAlignment(alignment);
        }

        /// <summary>
        /// Text Object
        /// </summary>
        public void setTextAlignment(Font.TextAlignment textAlignment)
        {
            m_pText.setTextAlignment(textAlignment);
        }

        /// <summary>
        /// Text Object
        /// </summary>
        public void setText(String text)
        {
            m_pText.setText(text);
            // Only null brings the placeholder back; an empty string hides it, whereas
            // KeyboardCallback restores it for empty text too.
            if (text == null)
            {
                m_pDefaultText.setHidden(false); //show the default string
            }
            else
            {
                m_pDefaultText.setHidden(true); //hide the default string
            }
        }

        /// <summary>
        /// Text Object
        /// </summary>
        public void setDefaultText(String text)
        {
            // Changes only the gray placeholder, not m_sDefaultText, which the keyboard uses as
            // its starting text.
            m_pDefaultText.setText(text);
        }


        /// <summary>
        /// Text Object
        /// </summary>
        public void setTitle(String title)
        {
            m_sTitle = title;
        }

        /// <summary>
        /// Text Object
        /// </summary>
        public void setDescriptionText(String descText)
        {
            m_sDescriptionText = descText;
        }

        public void setRotation(float fAngle)
        {
            // The hit area follows the rotation, but RebuildVerts snaps it to quarter turns.
            m_fRotatedAngle = fAngle;

            m_pText.setRotation(fAngle);
            m_pDefaultText.setRotation(fAngle);

            RebuildVerts();
        }

        /// <summary>
        /// Sets the center of the text box.
        /// </summary>
        public void setPosition(Vector2 vPos)
        {
            // Rebuilding after the move keeps the hit area on the new center.
            m_vCenter = vPos;
            m_pText.setCenter(vPos.X, vPos.Y);
            m_pDefaultText.setCenter(vPos.X, vPos.Y);

            RebuildVerts();
        }

        public void setTextPosition(float x, float y)
        {
            // Moves only the text; the hit area stays where createInstance or setPosition put it.
            m_pText.setCenter(x, y);
            m_pDefaultText.setCenter(x, y);
        }


        /// <summary>
        /// Sets an offset position used to apply x,y offsets to the object.
        /// </summary>
        public override void setOffset(Vector2 vOffset)
        {
            
            m_vOffset = vOffset;
            m_pText.setOffset(vOffset);
            m_pDefaultText.setOffset(vOffset);
            SetupMaxMin();
        }

        public String getString()
        {
            return (m_pText.getString());
        }

        public String getDefaultString()
        {
            return (m_pDefaultText.getString());
        }

        public int getTextRenderHeight()
        {
            return (m_pText.getRenderHeight());
        }

        public itrUIObjectText getTextObject()
        {
            return m_pText;
        }

        public itrUIObjectText getDefaultTextObject()
        {
            return m_pDefaultText;
        }

        protected void RebuildVerts()
        {
            // find out where our points need to be
            float fHalfSizeX = m_vDimensions.X / 2.0f;
            float fHalfSizeY = m_vDimensions.Y / 2.0f;
            Vector2 vLowerLeft = new Vector2(-fHalfSizeX, -fHalfSizeY);
            Vector2 vLowerRight = new Vector2(-fHalfSizeX, fHalfSizeY);
            Vector2 vUpperRight = new Vector2(fHalfSizeX, fHalfSizeY);
            Vector2 vUpperLeft = new Vector2(fHalfSizeX, -fHalfSizeY);

            // Vertices 0 and 3, and 1 and 5, repeat, so the two triangles share a diagonal and
            // together span from minus half to plus half on each axis.
            m_localVertices[0] = vLowerLeft;
            m_localVertices[1] = vUpperRight;
            m_localVertices[2] = vLowerRight;
            m_localVertices[3] = vLowerLeft;
            m_localVertices[4] = vUpperLeft;
            m_localVertices[5] = vUpperRight;

            // Rotation.
            int iRotatedAngle = 0;
            float fRotationAngle = m_fRotatedAngle;
            // Truncation toward zero snaps the angle to a multiple of PiOver2: 2.0 gives one
            // quarter turn (about 1.571), -2.0 gives -PiOver2, and 1.0 gives 0.
            iRotatedAngle = (int)(fRotationAngle / MathHelper.PiOver2);
            fRotationAngle = MathHelper.PiOver2 * iRotatedAngle;

            // Transform them based on our center and angle.
            ConvertLocalToWorld(m_vCenter, fRotationAngle);

            // The bounds are refreshed after every rebuild so that hit tests match the new
            // vertices.
            SetupMaxMin();

        }


        protected void ConvertLocalToWorld(Vector2 vPosition, float fRadAngle)
        {
            // Transform from local coordinates to world coordinates.
            physMat22 xRotation = new physMat22(fRadAngle);
            // One transform built from the angle and position maps every local vertex into world
            // space.
            physXForm pWorldMat = new physXForm(vPosition, ref xRotation);

            // Vertices in world space.
            Vector2 vMoveFromOrigin = new Vector2(0, 0);
            for (int i = 0; i < 6; i++)
            {
                vMoveFromOrigin = MathUtils.physMul(ref pWorldMat, new Vector2(m_localVertices[i].X, m_localVertices[i].Y));
                m_worldVertices[i] = new Vector2(vMoveFromOrigin.X, vMoveFromOrigin.Y);
            }
        }
        
    }
}
