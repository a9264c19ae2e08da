/*
 * Draws one string as a textured triangle list. Font.FillBuffers lays out six vertices per
 * character, and reloadText copies their positions into m_verticesLocal. ConvertLocalToWorld then
 * rotates and places them at m_vCenter into m_verticesWorld, and adds m_vOffset into the vertices
 * Render draws. The three parallel buffers are all sized from m_iMaxChars, which setText and
 * LoadData can grow, and their indices must line up because each pass walks
 * m_renderVertexData.Length. Text, scale and alignment setters rebuild the layout through
 * reloadText; center, rotation and offset only re-transform the stored local mesh; color and alpha
 * only rewrite vertex colors.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Escape
{
    //=======================================================================================================
    //itrUIObjectText
    //The class inherits from the itrBaseUIObject class and implements all the virtual methods
    //This class will draw text
    //=======================================================================================================
    public class itrUIObjectText : itrBaseUIObject
    {
        /// <summary>
        /// Library index of the font; it is stored even when out of range so reloadText can retry
        /// the lookup while m_pFont is still null.
        /// </summary>
        private int m_iFont;
        private string m_pString;
        private Font.Alignment m_eAlignment = Font.Alignment.ALIGN_LEFT;
        private Font.TextAlignment m_eTextAlignment;
        private Font m_pFont;
        /// <summary>
        /// Two floats per render vertex, so twelve per character: the untransformed layout from
        /// FillBuffers, the only copy kept once positions are transformed.
        /// </summary>
        private float[] m_verticesLocal;
        /// <summary>
        /// Rotated and centered positions without m_vOffset, so setOffset can swap the offset
        /// without it piling up.
        /// </summary>
        private Vector2[] m_verticesWorld;
        /// <summary>
        /// Scratch values overwritten on every ConvertLocalToWorld call; m_xForm is built once from
        /// m_tempMat22 and only has its position and rotation reset.
        /// </summary>
        physMat22 m_tempMat22 = new physMat22(0);
        Vector2 m_vTempLocalVert = Vector2.Zero;
        Vector2 m_vTempWorldVert = Vector2.Zero;
        physXForm m_xForm;
        protected VertexPositionColorTexture[] m_renderVertexData;
        // Number of vertices in the text buffer
        private int m_iVertexCount;
        /// <summary>
        /// Character capacity of the buffers; setText raises it to a longer string's length and
        /// nothing lowers it.
        /// </summary>
        private int m_iMaxChars;
        /// <summary>
        /// Pixel width limit for pruning with "..."; zero or less turns pruning off.
        /// </summary>
        private int m_iWidth;
        /// <summary>
        /// Filled in by FillBuffers, so these keep their last values until a font lays out text
        /// again.
        /// </summary>
        private int m_iRenderWidth;
        private int m_iRenderHeight;
        private float m_fScale = 1.0f;

        private itrUIObjectText(itrHudView pParent)
            : base(pParent)
        {
            m_xForm = new physXForm(Vector2.Zero, ref m_tempMat22);
        }

        public static itrUIObjectText createInstance(int iMaxChars, itrHudView pParent)
        {
            itrUIObjectText pUIObjectText = new itrUIObjectText(pParent);
            if (null == pUIObjectText)
            {
                return null;
            }

            pUIObjectText.m_iMaxChars = iMaxChars;

            // Each character is two triangles: six vertices, twelve floats. With iMaxChars 10 that
            // is 120 floats and 60 vertices; iBufferSize is 120 and the loop steps by two, so j
            // visits all 60 vertices.
            pUIObjectText.m_verticesLocal = new float[iMaxChars * 12];
            pUIObjectText.m_renderVertexData = new VertexPositionColorTexture[iMaxChars * 6];
            pUIObjectText.m_verticesWorld = new Vector2[iMaxChars * 6];
            int iBufferSize = iMaxChars * 6 * 2;
            int j = 0, x;
            for (x = 0; x < iBufferSize; x += 2)
            {
                pUIObjectText.m_renderVertexData[j].TextureCoordinate.X = (0.0f);
                pUIObjectText.m_renderVertexData[j].TextureCoordinate.Y = (0.0f);
                pUIObjectText.m_renderVertexData[j].Position.X = (0.0f);
                pUIObjectText.m_renderVertexData[j].Position.Y = (0.0f);


                // Colors start premultiplied by the base object's current alpha: red 1 at alpha
                // 0.5 gives (0.5, 0, 0, 0.5).
                pUIObjectText.m_renderVertexData[j].Color = new Color(pUIObjectText.m_fRed * pUIObjectText.m_fAlpha,
                    pUIObjectText.m_fGreen * pUIObjectText.m_fAlpha, pUIObjectText.m_fBlue * pUIObjectText.m_fAlpha, pUIObjectText.m_fAlpha);
                pUIObjectText.m_verticesWorld[j] = Vector2.Zero;
                j++;
                pUIObjectText.m_verticesLocal[x + 0] = 0;
                pUIObjectText.m_verticesLocal[x + 1] = 0;
            }

            return pUIObjectText;
        }

        public static itrUIObjectText createInstance(FileIO pFile, itrHudView pParent)
        {
            itrUIObjectText pUIObjectText = new itrUIObjectText(pParent);
            if (null == pUIObjectText)
            {
                return null;
            }

            // Buffers, font, colors and text are all set up from the stream.
            pUIObjectText.LoadData(pFile, pParent);

            return pUIObjectText;

        }

        /// <summary>
        /// Draws nothing while hidden, without a font or string, or before any layout produced
        /// vertices; two characters give 12 vertices and so 4 triangles.
        /// </summary>
        public override void Render(BasicEffect pEffect)
        {
            //Render the text
            if (m_bHidden == false && m_pFont != null && m_pString != null && m_iVertexCount > 0)
            {
                //Set the shader to use the font's texture
                pEffect.Texture = m_pFont.m_pTexture.m_texture;
                // The pass is applied after the texture is set so the draw samples the font's
                // sheet.
                pEffect.CurrentTechnique.Passes[0].Apply();

                MainApp.graphics.GraphicsDevice.DrawUserPrimitives( //Set the topology
                //And pass the vertices
                    PrimitiveType.TriangleList,
                //from the buffer
                    m_renderVertexData,

                    0,
                //and draw one triangle per three vertices
                    m_iVertexCount / 3);
            }
        }

        public override void Update(float fTimeElapsed)
        {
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

        //----------------------------------------------------------------------
        public override void setOffset(Vector2 vOffset)
        {
            // Positions are rebuilt from m_verticesWorld rather than shifted in place, so repeated
            // offsets replace each other instead of adding up; every buffer slot is rewritten,
            // used or not.
            base.setOffset(vOffset);
            m_vOffset = vOffset;

            for (int i = 0; i < m_renderVertexData.Length; i++)
            {
                m_renderVertexData[i].Position.X = m_verticesWorld[i].X + m_vOffset.X;
                m_renderVertexData[i].Position.Y = m_verticesWorld[i].Y + m_vOffset.Y;
                m_renderVertexData[i].Position.Z = 0;
            }
        }

        //----------------------------------------------------------------------
        public void setText(string pString)
        {
            // A null string clears m_pString, which alone stops Render from drawing; the old
            // vertices stay in the buffer.
            if (pString == null)
            {
                m_pString = null;
                return;
            }

            // Same text skips the rebuild, so a changed width or font only shows after different
            // text or another setter that calls reloadText.
            if (m_pString != null && m_pString.CompareTo(pString) == 0)
            {
                //No changes
                return;
            }

            // With no font set yet, the string is kept whole; reloadText finds the font and prunes
            // what it draws.
            if (m_iWidth > 0 && m_pFont != null && m_iWidth < m_pFont.getTextWidth(pString))
            {
                // The stored string is the pruned one, so getString returns it with the "..."
                // suffix.
                string prunedString = m_pFont.pruneString(pString, m_iWidth, "...");
                m_pString = prunedString;
            }
            else
            {
                m_pString = pString;
            }

            //if we need more room, we have to do this
            if (m_pString != null && m_pString.Length > m_iMaxChars)
            {
                // Capacity grows to the stored, possibly pruned, length: max 8 and a 12-character
                // string give 144 floats and 72 vertices. Fresh arrays drop the old layout;
                // reloadText refills them.
                m_iMaxChars = m_pString.Length;

                m_verticesLocal = new float[m_iMaxChars * 12];
                m_renderVertexData = new VertexPositionColorTexture[m_iMaxChars * 6];
                m_verticesWorld = new Vector2[m_iMaxChars * 6];
                int iBufferSize = m_iMaxChars * 6 * 2;
                int j = 0, x;
                for (x = 0; x < iBufferSize; x += 2)
                {
                    m_renderVertexData[j].TextureCoordinate.X = (0.0f);
                    m_renderVertexData[j].TextureCoordinate.Y = (0.0f);
                    m_renderVertexData[j].Position.X = (0.0f);
                    m_renderVertexData[j].Position.Y = (0.0f);


                    m_renderVertexData[j].Color = new Color(m_fRed * m_fAlpha, m_fGreen * m_fAlpha, m_fBlue * m_fAlpha, m_fAlpha);
                    m_verticesWorld[j] = Vector2.Zero;
                    j++;
                    m_verticesLocal[x + 0] = 0;
                    m_verticesLocal[x + 1] = 0;
                }
            }

            reloadText();
        }

        public void setCenter(float x1, float y1)
        {
            m_vCenter.X = x1;
            m_vCenter.Y = y1;

            // Only the stored local mesh is re-transformed; no layout is redone.
            ConvertLocalToWorld(m_vCenter, m_fRotatedAngle);
        }

        public void setScale(float fScale)
        {
            m_fScale = fScale;
            reloadText();
        }

        //----------------------------------------------------------------------
        //Sets the font index based on var index value
        public void setFont(int iFont)
        {
            // The index is kept for the lazy lookup in reloadText; an index outside the library
            // leaves the current font.
            m_iFont = iFont;
            // Looks up the font only when the index is inside the library, and does not rebuild
            // text already laid out.
            if (iFont >= 0 && iFont < EngineManager.Instance.GetFontLibrary().Count)
            {
                m_pFont = EngineManager.Instance.GetFontLibrary()[m_iFont];
            }
        }


        //----------------------------------------------------------------------
        public void setAlignment(Font.Alignment eAlignment)
        {
            m_eAlignment = eAlignment;
            reloadText();
        }

        //----------------------------------------------------------------------
        public void setTextAlignment(Font.TextAlignment eTextAlignment)
        {
            m_eTextAlignment = eTextAlignment;
            reloadText();
        }

        //----------------------------------------------------------------------
        public void setHidden(bool bHidden)
        {
            m_bHidden = bHidden;
        }

        //----------------------------------------------------------------------
        public void setRotation(float fDegrees)
        {
            // Stored in radians; ConvertLocalToWorld negates it when setting the rotation.
            m_fRotatedAngle = MathHelper.ToRadians(fDegrees);

            ConvertLocalToWorld(m_vCenter, m_fRotatedAngle);
        }

        public void setWidth(int w)
        {
            // Takes effect only at the next reloadText or a different setText; it triggers no
            // rebuild itself.
            m_iWidth = w;
        }

        //setters
        public override void setAlpha(float alpha)
        {
            // Alpha goes into A, then setColor re-multiplies RGB by it: alpha 0.5 and red 1 give A
            // 127 and R 127.
            base.setAlpha(alpha);

            //Sets the alpha in the vertices
            for (int i = 0; i < m_renderVertexData.Length; i++)
            {
                m_renderVertexData[i].Color.A = (byte)(m_fAlpha * 255.0f);
            }

            //Set the color to set RGB
            setColor(m_fRed, m_fGreen, m_fBlue);
        }

        //----------------------------------------------------------------------
        public void setColor(float red, float green, float blue)
        {
            m_fRed = red;
            m_fGreen = green;
            m_fBlue = blue;

            //Sets the vertice colors
            for (int i = 0; i < m_renderVertexData.Length; i++)
            {
                // RGB is premultiplied by alpha and truncated by the byte cast, so setColor must
                // run after any alpha change to keep colors consistent.
                m_renderVertexData[i].Color.R = (byte)(m_fRed * m_fAlpha * 255.0f);
                m_renderVertexData[i].Color.G = (byte)(m_fGreen * m_fAlpha * 255.0f);
                m_renderVertexData[i].Color.B = (byte)(m_fBlue * m_fAlpha * 255.0f);
            }
        }

        //----------------------------------------------------------------------
        public override void LoadData(FileIO pFile, itrHudView pParent)
        {
            // Stream order after the base fields: alignment byte, text alignment byte, max chars
            // int, scale float, then font index int and text string.
            base.LoadData(pFile, pParent);

            m_eAlignment = (Font.Alignment)pFile.readByte();
            m_eTextAlignment = (Font.TextAlignment)pFile.readByte();

            int iMaxChars = (int)pFile.readInt();
            m_iMaxChars = iMaxChars;
            m_fScale = pFile.readFloat();

            m_verticesLocal = new float[iMaxChars * 12];
            m_renderVertexData = new VertexPositionColorTexture[iMaxChars * 6];
            m_verticesWorld = new Vector2[iMaxChars * 6];
            int iBufferSize = iMaxChars * 6;
            int j = 0, x;
            for (x = 0; x < iBufferSize; x += 2)
            {
                m_renderVertexData[j].TextureCoordinate.X = (0.0f);
                m_renderVertexData[j].TextureCoordinate.Y = (0.0f);
                m_renderVertexData[j].Position.X = (0.0f);
                m_renderVertexData[j].Position.Y = (0.0f);

                m_verticesWorld[j] = Vector2.Zero;
                j++;
                m_verticesLocal[x + 0] = 0;
                m_verticesLocal[x + 1] = 0;
            }

            // setAlpha calls setColor itself, so after these two lines every new vertex holds
            // premultiplied colors.
            setColor(m_fRed, m_fGreen, m_fBlue);
            setAlpha(m_fAlpha);

            int iFont = (int)pFile.readInt();
            // The font is set before the text so setText can prune and reloadText can lay out with
            // it.
            setFont(iFont);
            setText(pFile.readString(false));
        }

        //setters
        public new Vector2 getCenter()
        {
            // Hides the base member with new, so a call through an itrBaseUIObject reference does
            // not reach this method.
            return m_vCenter;
        }

        public bool getHidden()
        {
            return m_bHidden;
        }

        public float getAlpha()
        {
            return m_fAlpha;
        }

        /// <summary>
        /// Holds FillBuffers' last result; zero until a font first lays out text.
        /// </summary>
        public int getRenderWidth()
        {
            return m_iRenderWidth;
        }

        public int getRenderHeight()
        {
            return m_iRenderHeight;
        }

        //----------------------------------------------------------------------
        public string getString()
        {
            return m_pString;
        }

        //----------------------------------------------------------------------
        public Font.Alignment getAlignment()
        {
            return m_eAlignment;
        }

        //----------------------------------------------------------------------
        public Font.TextAlignment getTextAlignment()
        {
            return m_eTextAlignment;
        }

        //----------------------------------------------------------------------
        public override eUIObjectType getType()
        {
            return eUIObjectType.UI_TYPE_TEXT;
        }


        //----------------------------------------------------------------------
        // Reload text with the current string
        //----------------------------------------------------------------------
        private void reloadText()
        {
            if (m_pString != null)
            {
                //If we're trying to set text to a null font, find the one with the proper index
                if (m_pFont == null)
                {
                    setFont(m_iFont);
                }

                if (m_pFont != null)
                {
                    if (m_iWidth > 0 && m_iWidth < m_pFont.getTextWidth(m_pString))
                    {
                        string prunedString = m_pFont.pruneString(m_pString, m_iWidth, "...");
                        // The pruned copy is drawn but not stored, so m_pString stays whole when
                        // the font arrived after setText.
                        m_pFont.FillBuffers(ref m_renderVertexData, prunedString, ref m_iVertexCount, ref m_iRenderWidth, ref m_iRenderHeight, m_eAlignment, m_eTextAlignment, m_fScale, m_vDimensions.X);
                    }
                    else
                    {
                        m_pFont.FillBuffers(ref m_renderVertexData, m_pString, ref m_iVertexCount, ref m_iRenderWidth, ref m_iRenderHeight, m_eAlignment, m_eTextAlignment, m_fScale, m_vDimensions.X);
                    }

                }
                else
                {
                    // With no font, a zero count makes Render skip the object.
                    m_iVertexCount = 0;
                }


                if (m_iVertexCount != 0)
                {
                    int i = 0;
                    // Copies every slot, not just m_iVertexCount, so the local mesh matches the
                    // whole buffer ConvertLocalToWorld walks.
                    for (int x = 0; x < m_renderVertexData.Length; x++)
                    {
                        m_verticesLocal[i++] = m_renderVertexData[x].Position.X;
                        m_verticesLocal[i++] = m_renderVertexData[x].Position.Y;
                    }

                    ConvertLocalToWorld(m_vCenter, m_fRotatedAngle);
                }
            }
        }

        // Convert the local mesh vertices to world coordinates
        protected void ConvertLocalToWorld(Vector2 vPosition, float fRadAngle)
        {
            // Each local vertex goes through physMul with this position and the negated rotation,
            // and the result is kept in m_verticesWorld.
            m_xForm.Position = vPosition;
            m_xForm.R.Set(-fRadAngle);
            m_vTempWorldVert.X = 0;
            m_vTempWorldVert.Y = 0;
            m_vTempLocalVert.X = 0;
            m_vTempLocalVert.Y = 0;
            int count = 0;


            for (int i = 0; i < m_renderVertexData.Length; i++)
            {
                m_vTempLocalVert.X = m_verticesLocal[count++];
                m_vTempLocalVert.Y = m_verticesLocal[count++];


                m_vTempWorldVert = MathUtils.physMul(ref m_xForm, m_vTempLocalVert);
                m_verticesWorld[i] = m_vTempWorldVert;
                // The offset is added after the transform, so it shifts the text without being
                // rotated.
                m_renderVertexData[i].Position.X = m_vTempWorldVert.X + m_vOffset.X;
                m_renderVertexData[i].Position.Y = m_vTempWorldVert.Y + m_vOffset.Y;
                m_renderVertexData[i].Position.Z = 0;

            }
        }

        public override void SaveSize(ref uint iSize)
        {
            // Counts what Save writes: one byte each for the hidden flag and a length byte, one
            // per character, and two floats; "Hi" adds 1 + 1 + 2 + 4 + 4 = 12.
            iSize += sizeof(byte); //m_bHidden
            iSize += sizeof(byte); //Size of string
            if (m_pString != null) iSize += (uint)m_pString.Length;
            iSize += sizeof(float); //m_vCenter.X
            iSize += sizeof(float); //m_vCenter.Y
        }

        public override void Save(FileIO pFile)
        {
            //*-m_pFont (Interface - don't save)
            //*-m_iFont (index to font in library - If m_pFont == NULL, use this to do getFont()
            pFile.writeBool(m_bHidden);
            if (m_pString != null)
            {
                pFile.writeString(m_pString);
            }
            else
            {
                // A null string is written as one zero byte, the same single byte SaveSize counts
                // for the length.
                pFile.writeByte(0);
            }
            //*-m_pString
            pFile.writeFloat(m_vCenter.X);
            pFile.writeFloat(m_vCenter.Y);
        }

        public override void Load(FileIO pFile)
        {
            //*-m_pFont (Interface - don't save)
            //*-m_iFont (index to font in library - If m_pFont == NULL, use this to do getFont()
            bool bHidden = pFile.readBool();
            // Restored through the setters in Save's order so the text is rebuilt and the center
            // re-transforms it; the font is not saved and comes from m_pFont or m_iFont.
            setHidden(bHidden);

            string pString = pFile.readString(false);
            setText(pString);

            float x = pFile.readFloat();
            float y = pFile.readFloat();
            setCenter(x, y);
        }

    }//end class
}//end namespace
