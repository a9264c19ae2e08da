using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ELVEVIO;

namespace Escape
{
    //=======================================================================================================
    //Font
    //A bitmap font: the glyph for char c is sprite (c - first char) of one sprite set; other chars
    //draw as '?'. Data (font.flb, after its u8 count), per font:
    //u8 spriteSet; u8 firstChar; u8 nChars; u16 lineHeight; nChars x u16 advance
    //=======================================================================================================
    public class Font
    {
        /// <summary>
        /// Where each line sits across the element: LEFT starts at the left of the box width
        /// (the centre when the box has no width), CENTER is centred, RIGHT ends at the box's right.
        /// </summary>
        public enum Alignment
        {
            ALIGN_LEFT = 0,
            ALIGN_CENTER = 1,
            ALIGN_RIGHT = 2,
        }

        /// <summary>
        /// Where the block of lines sits on the element's centre: TOP hangs below it, CENTER is
        /// centred on it, BOTTOM stands on it.
        /// </summary>
        public enum TextAlignment
        {
            ALIGN_TEXT_TOP = 0,
            ALIGN_TEXT_CENTER = 1,
            ALIGN_TEXT_BOTTOM = 2,
        }

        public itlTexture m_pTexture;

        private elvevioSpriteSetData m_pSpriteSet;
        private byte m_iFirstChar;
        private byte m_iNumChars;
        private ushort m_iLineHeight;
        private ushort[] m_aAdvance;

        private Font()
        {
        }

        public static Font createInstance(elvevioInputStream pStream, elvevioSpriteLibrary pSpriteLibrary)
        {
            Font pFont = new Font();

            byte iSpriteSet = pStream.readByte();
            pFont.m_iFirstChar = pStream.readByte();
            pFont.m_iNumChars = pStream.readByte();
            pFont.m_iLineHeight = pStream.readShort();
            pFont.m_aAdvance = new ushort[pFont.m_iNumChars];
            for (int i = 0; i < pFont.m_iNumChars; ++i)
            {
                pFont.m_aAdvance[i] = pStream.readShort();
            }

            pFont.m_pSpriteSet = pSpriteLibrary.getSpriteSet(iSpriteSet);
            pFont.m_pTexture = pSpriteLibrary.getTexture(iSpriteSet);

            return pFont;
        }

        // Sprite index of a char's glyph
        private byte getGlyph(char c)
        {
            if (c >= m_iFirstChar && c < m_iFirstChar + m_iNumChars)
            {
                return (byte)(c - m_iFirstChar);
            }
            return (byte)('?' - m_iFirstChar);
        }

        /// <summary>
        /// Unscaled width in pixels of the widest line.
        /// </summary>
        public int getTextWidth(string pString)
        {
            int iWidth = 0, iLine = 0;
            foreach (char c in pString)
            {
                if (c == '\n')
                {
                    iLine = 0;
                    continue;
                }
                iLine += m_aAdvance[getGlyph(c)];
                iWidth = Math.Max(iWidth, iLine);
            }
            return iWidth;
        }

        /// <summary>
        /// The longest start of the string that fits in iWidth with the ellipsis after it.
        /// </summary>
        public string pruneString(string pString, int iWidth, string pEllipsis)
        {
            if (getTextWidth(pString) <= iWidth)
            {
                return pString;
            }

            int iUsed = getTextWidth(pEllipsis);
            int i = 0;
            for (; i < pString.Length; ++i)
            {
                iUsed += m_aAdvance[getGlyph(pString[i])];
                if (iUsed > iWidth)
                {
                    break;
                }
            }
            return pString.Substring(0, i) + pEllipsis;
        }

        /// <summary>
        /// One quad (two triangles, six vertices) per character, in the element's local pixels
        /// (y up). Lines break at '\n' and, when fBoxWidth is set, between words to fit it. Only
        /// positions and UVs are written; the caller owns the colours.
        /// </summary>
        public void FillBuffers(ref VertexPositionColorTexture[] pVerts, string pString, ref int iVertexCount,
            ref int iRenderWidth, ref int iRenderHeight, Alignment eAlignment, TextAlignment eTextAlignment,
            float fScale, float fBoxWidth)
        {
            List<string> pLines = new List<string>();
            foreach (string pParagraph in pString.Split('\n'))
            {
                if (fBoxWidth <= 0 || getTextWidth(pParagraph) * fScale <= fBoxWidth)
                {
                    pLines.Add(pParagraph);
                    continue;
                }

                string pLine = null;
                foreach (string pWord in pParagraph.Split(' '))
                {
                    if (pLine != null && getTextWidth(pLine + " " + pWord) * fScale > fBoxWidth)
                    {
                        pLines.Add(pLine);
                        pLine = null;
                    }
                    pLine = (pLine == null) ? pWord : pLine + " " + pWord;
                }
                pLines.Add(pLine);
            }

            int iChars = 0;
            int iWidest = 0;
            foreach (string pLine in pLines)
            {
                iChars += pLine.Length;
                iWidest = Math.Max(iWidest, getTextWidth(pLine));
            }

            if (pVerts.Length < iChars * 6)
            {
                VertexPositionColorTexture[] pNew = new VertexPositionColorTexture[iChars * 6];
                Array.Copy(pVerts, pNew, pVerts.Length);
                for (int i = pVerts.Length; i < pNew.Length && pVerts.Length > 0; ++i)
                {
                    pNew[i].Color = pVerts[0].Color;
                }
                pVerts = pNew;
            }

            float fLineHeight = m_iLineHeight * fScale;
            float fBlockHeight = fLineHeight * pLines.Count;
            iRenderWidth = (int)(iWidest * fScale);
            iRenderHeight = (int)fBlockHeight;

            float fTop = 0;
            if (eTextAlignment == TextAlignment.ALIGN_TEXT_CENTER)
            {
                fTop = fBlockHeight / 2.0f;
            }
            else if (eTextAlignment == TextAlignment.ALIGN_TEXT_BOTTOM)
            {
                fTop = fBlockHeight;
            }

            int iV = 0;
            foreach (string pLine in pLines)
            {
                float fLineWidth = getTextWidth(pLine) * fScale;
                float fX = -fBoxWidth / 2.0f;
                if (eAlignment == Alignment.ALIGN_CENTER)
                {
                    fX = -fLineWidth / 2.0f;
                }
                else if (eAlignment == Alignment.ALIGN_RIGHT)
                {
                    fX = fBoxWidth / 2.0f - fLineWidth;
                }

                foreach (char c in pLine)
                {
                    byte iGlyph = getGlyph(c);
                    float fW = m_pSpriteSet.getSpriteWidth(iGlyph) * fScale;
                    float fH = m_pSpriteSet.getSpriteHeight(iGlyph) * fScale;
                    float fU1 = m_pSpriteSet.getTransformU(iGlyph);
                    float fV1 = m_pSpriteSet.getTransformV(iGlyph);
                    float fU2 = fU1 + m_pSpriteSet.getScaleU(iGlyph);
                    float fV2 = fV1 + m_pSpriteSet.getScaleV(iGlyph);

                    // Bottom-left, top-left, top-right, then bottom-left, top-right, bottom-right
                    setVertex(pVerts, iV++, fX, fTop - fH, fU1, fV2);
                    setVertex(pVerts, iV++, fX, fTop, fU1, fV1);
                    setVertex(pVerts, iV++, fX + fW, fTop, fU2, fV1);
                    setVertex(pVerts, iV++, fX, fTop - fH, fU1, fV2);
                    setVertex(pVerts, iV++, fX + fW, fTop, fU2, fV1);
                    setVertex(pVerts, iV++, fX + fW, fTop - fH, fU2, fV2);

                    fX += m_aAdvance[iGlyph] * fScale;
                }
                fTop -= fLineHeight;
            }

            iVertexCount = iV;
        }

        private static void setVertex(VertexPositionColorTexture[] pVerts, int i, float x, float y, float u, float v)
        {
            pVerts[i].Position = new Vector3(x, y, 0.0f);
            pVerts[i].TextureCoordinate = new Vector2(u, v);
        }
    }
}
