using System;
using System.Collections.Generic;
using ELVEVIO;

namespace Escape
{
    //=======================================================================================================
    //elvevioSpriteSetData
    //One sprite sheet: its PNG entry and the rectangle of every sprite on it, in sheet pixels
    //=======================================================================================================
    public class elvevioSpriteSetData
    {
        internal uint m_iFileName;
        internal bool m_bCompressed;
        internal ushort m_iSheetWidth;
        internal ushort m_iSheetHeight;
        // x, y, w, h per sprite; y counts from the top row of the sheet
        internal ushort[] m_aRects;

        /// <summary>
        /// UV = u * scale + transform, with u in 0..1 across the sprite and v 0 at its top row.
        /// </summary>
        public float getScaleU(byte iSprite) { return (float)m_aRects[iSprite * 4 + 2] / m_iSheetWidth; }
        public float getScaleV(byte iSprite) { return (float)m_aRects[iSprite * 4 + 3] / m_iSheetHeight; }
        public float getTransformU(byte iSprite) { return (float)m_aRects[iSprite * 4 + 0] / m_iSheetWidth; }
        public float getTransformV(byte iSprite) { return (float)m_aRects[iSprite * 4 + 1] / m_iSheetHeight; }

        public int getSpriteWidth(byte iSprite) { return m_aRects[iSprite * 4 + 2]; }
        public int getSpriteHeight(byte iSprite) { return m_aRects[iSprite * 4 + 3]; }
    }

    //=======================================================================================================
    //elvevioSpriteLibrary
    //The sprite sets of gamesprite.dat and their textures; a texture loads on first use
    //=======================================================================================================
    public class elvevioSpriteLibrary
    {
        private List<elvevioSpriteSetData> m_aSpriteSets;
        private itlTexture[] m_aTextures;
        private bool[] m_aGlobal;
        private string m_pszArchive;

        public static elvevioSpriteLibrary createInstance(uint iFileHash, string pszArchive)
        {
            elvevioInputStream pStream = elvevioInputStream.createInstance(iFileHash, pszArchive);
            if (pStream == null)
            {
                return null;
            }

            elvevioSpriteLibrary pLibrary = new elvevioSpriteLibrary();
            pLibrary.m_pszArchive = pszArchive;

            byte iNumSets = pStream.readByte();
            pLibrary.m_aSpriteSets = new List<elvevioSpriteSetData>(iNumSets);
            pLibrary.m_aTextures = new itlTexture[iNumSets];
            pLibrary.m_aGlobal = new bool[iNumSets];
            for (int i = 0; i < iNumSets; ++i)
            {
                elvevioSpriteSetData pSet = new elvevioSpriteSetData();
                pSet.m_iFileName = pStream.readInt();
                pSet.m_bCompressed = pStream.readByte() != 0;
                pSet.m_iSheetWidth = pStream.readShort();
                pSet.m_iSheetHeight = pStream.readShort();
                int iNumSprites = pStream.readShort();
                pSet.m_aRects = new ushort[iNumSprites * 4];
                for (int j = 0; j < iNumSprites * 4; ++j)
                {
                    pSet.m_aRects[j] = pStream.readShort();
                }
                pLibrary.m_aSpriteSets.Add(pSet);
            }
            pStream.close();

            return pLibrary;
        }

        public void loadTexture(int iSet)
        {
            if (m_aTextures[iSet] == null)
            {
                m_aTextures[iSet] = itlTexture.createInstance(m_aSpriteSets[iSet].m_iFileName, m_pszArchive, m_aSpriteSets[iSet].m_bCompressed);
            }
        }

        /// <summary>
        /// Loads the listed sets and keeps them through unloadTextures.
        /// </summary>
        public void loadGlobalTextures(List<int> pSets)
        {
            foreach (int iSet in pSets)
            {
                loadTexture(iSet);
                m_aGlobal[iSet] = true;
            }
        }

        /// <summary>
        /// Drops every texture but iSkip and the global ones. Holders keep theirs (nothing is
        /// disposed); the library loads a set again on its next getTexture.
        /// </summary>
        public void unloadTextures(int iSkip)
        {
            for (int i = 0; i < m_aTextures.Length; ++i)
            {
                if (i != iSkip && !m_aGlobal[i])
                {
                    m_aTextures[i] = null;
                }
            }
        }

        public itlTexture getTexture(int iSet)
        {
            if (iSet < 0 || iSet >= m_aTextures.Length)
            {
                return null;
            }
            loadTexture(iSet);
            return m_aTextures[iSet];
        }

        public uint getFileName(byte iSet) { return m_aSpriteSets[iSet].m_iFileName; }
        public bool getCompressed(byte iSet) { return m_aSpriteSets[iSet].m_bCompressed; }
        public elvevioSpriteSetData getSpriteSet(byte iSet) { return m_aSpriteSets[iSet]; }
    }
}
