using System;
using System.Collections.Generic;
using System.IO;
using ELVEVIO;
using Escape;
using StbImageWriteSharp;

namespace DataGen
{
    /// <summary>
    /// The placeholder art: gamesprite.dat with sprite0..11.png (flat-coloured sprites), and
    /// gameanimation.dat and gamephysics.dat for the player, the tiles, victory and defeat.
    /// Sprites are centred on the point they are drawn at, and every animation the game waits
    /// on plays once and stays on its last frame.
    /// </summary>
    static class Art
    {
        // Sprite sets (= spriteN.png); 12 and 13 are the fonts, whose sheets Fonts.cs draws.
        const byte SET_PLAYER = 0;
        const byte SET_DEFEAT = 3;
        const byte SET_TILE = 4;
        const byte SET_LOADING = 6;      // SP_SETID(1536) and SPRITESET_TITLESCREEN_PHONE
        const byte SET_VICTORY = 7;
        const int NUM_SETS = 14;
        const int FONT_SHEET_W = 512;
        const int FONT_SHEET_H = 240;
        const int FONT_CELL_W = 32;
        const int FONT_CELL_H = 40;
        const int FONT_PER_ROW = 16;
        const int FONT_CHARS = 95;

        // Flat sheets of the sets nothing animates, one sprite each
        static readonly uint[] g_pPlainColour = {
            0, 0x8040C0, 0xC04080, 0, 0, 0xFFFFFF, 0x101828, 0, 0x40A0A0, 0xA0A040, 0xA06040, 0x606060 };

        // itlAnimationController.AnimationTransition
        const byte PLAY_ONCE_AND_STAY = 0;
        const byte PLAY_LOOP = 1;

        // Animation sets; the code's ids are set << 8 | index (768 defeat, 1024 tiles, 1792 victory)
        const byte ANIMSET_PLAYER_HARD = 0;
        const byte ANIMSET_PLAYER_MEDIUM = 1;
        const byte ANIMSET_PLAYER_EASY = 2;
        const byte ANIMSET_DEFEAT = 3;
        const byte ANIMSET_TILE_HARD = 4;
        const byte ANIMSET_TILE_MEDIUM = 5;
        const byte ANIMSET_TILE_EASY = 6;
        const byte ANIMSET_VICTORY = 7;

        // Controllers (AnimControllerConstants) -> animation set
        static readonly byte[] g_pControllerSet = {
            ANIMSET_PLAYER_HARD, ANIMSET_PLAYER_MEDIUM, ANIMSET_PLAYER_EASY,
            ANIMSET_TILE_HARD, ANIMSET_TILE_MEDIUM, ANIMSET_TILE_EASY,
            ANIMSET_VICTORY, ANIMSET_DEFEAT };
        // escTile and escPlayer set this scale before every draw: a sprite pixel is 1.5 units
        const float CONTROLLER_SCALE = 15.0f;

        // Player sprites per difficulty (hard, medium, easy), a little smaller than a grid cell
        // (50x36, 62.5x45, 87.5x63 units), and their colours
        static readonly int[,] g_pPlayerSize = { { 22, 16 }, { 32, 20 }, { 38, 28 } };
        const int PL_IDLE = 0, PL_IDLE_ALT = 1, PL_AIR = 2, PL_INVALID = 3, PL_DEFEAT = 4, PL_VICTORY = 5;
        static readonly uint[] g_pPlayerColour = { 0xFF8C1A, 0xFFB347, 0xFFD24D, 0xE03030, 0x808080, 0x40D060 };

        // Tile sprites per difficulty, nearly filling a grid cell, and their colours
        static readonly int[,] g_pTileSize = { { 32, 22 }, { 40, 28 }, { 56, 40 } };
        const int TL_LIT = 0, TL_GLOW = 1, TL_FADING = 2, TL_DARK = 3;
        static readonly uint[] g_pTileColour = { 0x3C8CD0, 0x86BCE8, 0x5A7C96, 0x24323E };

        // Victory and defeat are drawn under the player at its position
        const int OVERLAY_W = 40, OVERLAY_H = 30;
        static readonly uint[] g_pDefeatColour = { 0xC02020, 0x3A4A7A, 0x4A5A8A, 0x1E1E2E };
        static readonly uint[] g_pVictoryColour = { 0xFFD700, 0xFFF08A };

        /// <summary>
        /// One sheet: its size and its sprites' rectangles and colours, in sheet pixels.
        /// </summary>
        class Sheet
        {
            public int m_iWidth, m_iHeight;
            public List<int[]> m_pRects = new List<int[]>();
            public List<uint> m_pColours = new List<uint>();

            public Sheet(int iWidth, int iHeight) { m_iWidth = iWidth; m_iHeight = iHeight; }

            /// <summary>
            /// Adds one sprite per colour in a row at y, 2 pixels apart; returns the first id.
            /// </summary>
            public byte addRow(int y, int w, int h, uint[] pColours)
            {
                byte iFirst = (byte)m_pRects.Count;
                for (int i = 0; i < pColours.Length; ++i)
                {
                    m_pRects.Add(new int[] { i * (w + 2), y, w, h });
                    m_pColours.Add(pColours[i]);
                }
                return iFirst;
            }
        }

        /// <summary>
        /// One animation: its transition and its frames (duration in 10 ms, sprite id).
        /// </summary>
        class Anim
        {
            public byte m_iTransition;
            public byte[] m_pFrames;

            public Anim(byte iTransition, params byte[] pFrames) { m_iTransition = iTransition; m_pFrames = pFrames; }
        }

        class AnimSet
        {
            public byte m_iSpriteSet;
            public Sheet m_pSheet;
            public List<Anim> m_pAnims = new List<Anim>();
        }

        public static void AddTo(Dictionary<string, byte[]> pEntries)
        {
            Sheet[] pSheets = new Sheet[NUM_SETS];
            for (int i = 0; i < 12; ++i)
            {
                pSheets[i] = new Sheet(64, 64);
                pSheets[i].addRow(0, 64, 64, new uint[] { g_pPlainColour[i] });
            }

            AnimSet[] pAnimSets = new AnimSet[8];
            pSheets[SET_PLAYER] = new Sheet(256, 128);
            pSheets[SET_TILE] = new Sheet(256, 128);
            int yPlayer = 0, yTile = 0;
            for (int d = 0; d < 3; ++d)
            {
                byte iFirst = pSheets[SET_PLAYER].addRow(yPlayer, g_pPlayerSize[d, 0], g_pPlayerSize[d, 1], g_pPlayerColour);
                yPlayer += g_pPlayerSize[d, 1] + 2;
                pAnimSets[ANIMSET_PLAYER_HARD + d] = makePlayer(pSheets[SET_PLAYER], iFirst);

                iFirst = pSheets[SET_TILE].addRow(yTile, g_pTileSize[d, 0], g_pTileSize[d, 1], g_pTileColour);
                yTile += g_pTileSize[d, 1] + 2;
                pAnimSets[ANIMSET_TILE_HARD + d] = makeTile(pSheets[SET_TILE], iFirst);
            }

            pSheets[SET_DEFEAT] = new Sheet(256, 32);
            pSheets[SET_DEFEAT].addRow(0, OVERLAY_W, OVERLAY_H, g_pDefeatColour);
            pAnimSets[ANIMSET_DEFEAT] = makeDefeat(pSheets[SET_DEFEAT]);

            pSheets[SET_VICTORY] = new Sheet(128, 32);
            pSheets[SET_VICTORY].addRow(0, OVERLAY_W, OVERLAY_H, g_pVictoryColour);
            pAnimSets[ANIMSET_VICTORY] = makeVictory(pSheets[SET_VICTORY]);

            for (int i = 0; i < 12; ++i)
            {
                pEntries["sprite" + i + ".png"] = writePng(pSheets[i]);
            }
            pEntries["gamesprite.dat"] = writeSprites(pSheets);
            pEntries["gameanimation.dat"] = writeAnimations(pAnimSets);
            pEntries["gamephysics.dat"] = writePhysics(pAnimSets);
        }

        ////////////////////////////////////////////////////////////////////////
        // Animation sets
        ////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// The 38 clips escPlayer.InitAnimState picks: 0 defeat, 37 victory, and per direction
        /// (down from 1, sideways from 13, up from 25) hop start, hop end, hop air, idle 1,
        /// idle 2 (two parts), idle 3 (two parts), invalid move, jump start, jump end, jump air.
        /// Starts, ends, invalid move and the first idle parts are waited on.
        /// </summary>
        static AnimSet makePlayer(Sheet pSheet, byte iFirst)
        {
            byte idle = (byte)(iFirst + PL_IDLE), alt = (byte)(iFirst + PL_IDLE_ALT), air = (byte)(iFirst + PL_AIR);
            byte bad = (byte)(iFirst + PL_INVALID);

            AnimSet pSet = new AnimSet { m_iSpriteSet = SET_PLAYER, m_pSheet = pSheet };
            pSet.m_pAnims.Add(new Anim(PLAY_ONCE_AND_STAY, 10, bad, 10, (byte)(iFirst + PL_DEFEAT)));
            for (int iDir = 0; iDir < 3; ++iDir)
            {
                pSet.m_pAnims.Add(new Anim(PLAY_ONCE_AND_STAY, 6, idle, 6, air));           // hop start
                pSet.m_pAnims.Add(new Anim(PLAY_ONCE_AND_STAY, 6, air, 6, idle));           // hop end
                pSet.m_pAnims.Add(new Anim(PLAY_LOOP, 10, air));                            // hop air
                pSet.m_pAnims.Add(new Anim(PLAY_LOOP, 50, idle));                           // idle 1
                pSet.m_pAnims.Add(new Anim(PLAY_ONCE_AND_STAY, 30, alt, 30, idle));         // idle 2, first part
                pSet.m_pAnims.Add(new Anim(PLAY_LOOP, 40, idle, 10, alt));                  // idle 2, second part
                pSet.m_pAnims.Add(new Anim(PLAY_ONCE_AND_STAY, 20, alt, 20, idle, 20, alt)); // idle 3, first part
                pSet.m_pAnims.Add(new Anim(PLAY_LOOP, 30, alt, 30, idle));                  // idle 3, second part
                pSet.m_pAnims.Add(new Anim(PLAY_ONCE_AND_STAY, 10, bad, 10, idle, 10, bad, 10, idle)); // invalid move
                pSet.m_pAnims.Add(new Anim(PLAY_ONCE_AND_STAY, 6, idle, 6, air));           // jump start
                pSet.m_pAnims.Add(new Anim(PLAY_ONCE_AND_STAY, 6, air, 6, idle));           // jump end
                pSet.m_pAnims.Add(new Anim(PLAY_LOOP, 10, air));                            // jump air
            }
            pSet.m_pAnims.Add(new Anim(PLAY_LOOP, 20, (byte)(iFirst + PL_VICTORY), 20, alt));
            return pSet;
        }

        /// <summary>
        /// escTile: 0 landing (1024; also the main menu's ripples), 1 jumping off, ending dark
        /// (1025; the main menu waits on it after Play), 2 start-up of a lit tile (1026).
        /// </summary>
        static AnimSet makeTile(Sheet pSheet, byte iFirst)
        {
            byte lit = (byte)(iFirst + TL_LIT), glow = (byte)(iFirst + TL_GLOW);
            byte fading = (byte)(iFirst + TL_FADING), dark = (byte)(iFirst + TL_DARK);

            AnimSet pSet = new AnimSet { m_iSpriteSet = SET_TILE, m_pSheet = pSheet };
            pSet.m_pAnims.Add(new Anim(PLAY_ONCE_AND_STAY, 5, lit, 10, glow));
            pSet.m_pAnims.Add(new Anim(PLAY_ONCE_AND_STAY, 10, glow, 10, fading, 10, dark));
            pSet.m_pAnims.Add(new Anim(PLAY_ONCE_AND_STAY, 4, fading, 4, lit, 4, glow, 10, lit));
            return pSet;
        }

        /// <summary>
        /// escPlayer's defeat: 0 (768) is waited on, 1 (769) is held for 2 s, then 2 (770).
        /// </summary>
        static AnimSet makeDefeat(Sheet pSheet)
        {
            AnimSet pSet = new AnimSet { m_iSpriteSet = SET_DEFEAT, m_pSheet = pSheet };
            pSet.m_pAnims.Add(new Anim(PLAY_ONCE_AND_STAY, 8, 0, 8, 1, 8, 0, 8, 1));
            pSet.m_pAnims.Add(new Anim(PLAY_LOOP, 15, 1, 15, 2));
            pSet.m_pAnims.Add(new Anim(PLAY_ONCE_AND_STAY, 10, 3));
            return pSet;
        }

        /// <summary>
        /// escPlayer's victory (1792).
        /// </summary>
        static AnimSet makeVictory(Sheet pSheet)
        {
            AnimSet pSet = new AnimSet { m_iSpriteSet = SET_VICTORY, m_pSheet = pSheet };
            pSet.m_pAnims.Add(new Anim(PLAY_LOOP, 15, 0, 15, 1));
            return pSet;
        }

        ////////////////////////////////////////////////////////////////////////
        // Files
        ////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// u8 nSets; nSets x { u32 pngHash; u8 compressed; u16 sheetW, sheetH; u16 n; n x { u16 x, y, w, h } }.
        /// </summary>
        static byte[] writeSprites(Sheet[] pSheets)
        {
            FileIO pFile = FileIO.createInstance((uint)(1 << 16));
            pFile.writeByte(NUM_SETS);
            for (int i = 0; i < NUM_SETS; ++i)
            {
                pFile.writeInt(elvevioHash.hashValue("sprite" + i + ".png"));
                pFile.writeByte(0);
                if (i >= 12)
                {
                    // The font sheets: a grid of 32x40 cells, 16 a row
                    pFile.writeShort(FONT_SHEET_W);
                    pFile.writeShort(FONT_SHEET_H);
                    pFile.writeShort(FONT_CHARS);
                    for (int c = 0; c < FONT_CHARS; ++c)
                    {
                        pFile.writeShort((ushort)((c % FONT_PER_ROW) * FONT_CELL_W));
                        pFile.writeShort((ushort)((c / FONT_PER_ROW) * FONT_CELL_H));
                        pFile.writeShort(FONT_CELL_W);
                        pFile.writeShort(FONT_CELL_H);
                    }
                    continue;
                }
                pFile.writeShort((ushort)pSheets[i].m_iWidth);
                pFile.writeShort((ushort)pSheets[i].m_iHeight);
                pFile.writeShort((ushort)pSheets[i].m_pRects.Count);
                foreach (int[] pRect in pSheets[i].m_pRects)
                {
                    for (int j = 0; j < 4; ++j)
                        pFile.writeShort((ushort)pRect[j]);
                }
            }
            return pFile.getBuffer();
        }

        /// <summary>
        /// elvevioAnimationLibrary.createInstance: u8 nSets; per set u8 spriteSet, u8 nAnims; per
        /// animation u8 flags (0x81: a duration byte per frame, one sprite), s16 topLeftX,
        /// topLeftY, width, height, u8 nFrames; per frame u8 duration, u8 sprite, s16 x, s16 y,
        /// u8 nPoints (0). The offset (-w/2, -h/2) centres the sprite on the drawn position.
        /// </summary>
        static byte[] writeAnimations(AnimSet[] pSets)
        {
            FileIO pFile = FileIO.createInstance((uint)(1 << 16));
            pFile.writeByte((byte)pSets.Length);
            foreach (AnimSet pSet in pSets)
            {
                pFile.writeByte(pSet.m_iSpriteSet);
                pFile.writeByte((byte)pSet.m_pAnims.Count);
                foreach (Anim pAnim in pSet.m_pAnims)
                {
                    int[] pRect = pSet.m_pSheet.m_pRects[pAnim.m_pFrames[1]];
                    ushort x = (ushort)(short)(-pRect[2] / 2), y = (ushort)(short)(-pRect[3] / 2);
                    pFile.writeByte(0x81);
                    pFile.writeShort(x);
                    pFile.writeShort(y);
                    pFile.writeShort((ushort)pRect[2]);
                    pFile.writeShort((ushort)pRect[3]);
                    pFile.writeByte((byte)(pAnim.m_pFrames.Length / 2));
                    for (int k = 0; k < pAnim.m_pFrames.Length; k += 2)
                    {
                        pFile.writeByte(pAnim.m_pFrames[k]);
                        pFile.writeByte(pAnim.m_pFrames[k + 1]);
                        pFile.writeShort(x);
                        pFile.writeShort(y);
                        pFile.writeByte(0);
                    }
                }
            }
            return pFile.getBuffer();
        }

        /// <summary>
        /// itlPhysicsLibrary: u16 levels; u16 n; n x { f32 scale, xOff, yOff; u8 nAnims; u8 animSet;
        /// u8 transition[nAnims] }.
        /// </summary>
        static byte[] writePhysics(AnimSet[] pSets)
        {
            FileIO pFile = FileIO.createInstance((uint)(1 << 16));
            pFile.writeShort(0);
            pFile.writeShort((ushort)g_pControllerSet.Length);
            foreach (byte iSet in g_pControllerSet)
            {
                pFile.writeFloat(CONTROLLER_SCALE);
                pFile.writeFloat(0.0f);
                pFile.writeFloat(0.0f);
                pFile.writeByte((byte)pSets[iSet].m_pAnims.Count);
                pFile.writeByte(iSet);
                foreach (Anim pAnim in pSets[iSet].m_pAnims)
                    pFile.writeByte(pAnim.m_iTransition);
            }
            return pFile.getBuffer();
        }

        static byte[] writePng(Sheet pSheet)
        {
            byte[] pRgba = new byte[pSheet.m_iWidth * pSheet.m_iHeight * 4];
            for (int i = 0; i < pSheet.m_pRects.Count; ++i)
            {
                int[] r = pSheet.m_pRects[i];
                uint iColour = pSheet.m_pColours[i];
                for (int y = r[1]; y < r[1] + r[3]; ++y)
                {
                    for (int x = r[0]; x < r[0] + r[2]; ++x)
                    {
                        int o = (y * pSheet.m_iWidth + x) * 4;
                        pRgba[o] = (byte)(iColour >> 16);
                        pRgba[o + 1] = (byte)(iColour >> 8);
                        pRgba[o + 2] = (byte)iColour;
                        pRgba[o + 3] = 255;
                    }
                }
            }
            MemoryStream pStream = new MemoryStream();
            new ImageWriter().WritePng(pRgba, pSheet.m_iWidth, pSheet.m_iHeight, ColorComponents.RedGreenBlueAlpha, pStream);
            return pStream.ToArray();
        }
    }
}
