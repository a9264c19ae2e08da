using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Escape;

namespace DataGen
{
    /// <summary>
    /// gameaudio.dat and its WAV files, the splash XNB, the intro levels and about.txt.
    /// </summary>
    static class Misc
    {
        const int SAMPLE_RATE = 22050;
        const int GRID = 12;
        const int INTRO_LEVELS = 20;

        public static void AddTo(Dictionary<string, byte[]> pEntries, string szRoot)
        {
            string szContent = Path.Combine(szRoot, "Content");
            addAudio(pEntries, szContent);
            File.WriteAllBytes(Path.Combine(szContent, "TELTEVEL_Splash.xnb"), makeSplash(32, 32, 24, 56, 104));
            for (int i = 0; i < INTRO_LEVELS; ++i)
                File.WriteAllBytes(Path.Combine(szContent, "intro_" + i + ".dat"), makeIntroLevel(i));
            File.WriteAllText(Path.Combine(szRoot, "about.txt"),
                "Escape\n" +
                "A puzzle of lit tiles.\n" +
                "\n" +
                "Swipe to hop to the nearest\n" +
                "lit tile in that line.\n" +
                "The tile you leave goes dark.\n" +
                "Leave one tile to win.\n",
                new UTF8Encoding(false));
        }

        ////////////////////////////////////////////////////////////////////////
        // Audio
        ////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// gameaudio.dat: u8 n; n x { u8 type (0 effect, 1 music); u8 length; ASCII file name },
        /// the effects in AudioConstants order, then the music.
        /// </summary>
        static void addAudio(Dictionary<string, byte[]> pEntries, string szContent)
        {
            string[] pNames = { "success.wav", "jump.wav", "click.wav", "fail.wav", "music.wav" };
            short[][] pSounds = { makeSuccess(), makeJump(), makeClick(), makeFail(), makeMusic() };

            FileIO pFile = FileIO.createInstance((uint)(1 << 10));
            pFile.writeByte((byte)pNames.Length);
            for (int i = 0; i < pNames.Length; ++i)
            {
                pFile.writeByte((byte)(i == pNames.Length - 1 ? 1 : 0));
                pFile.writeString(pNames[i]);
                File.WriteAllBytes(Path.Combine(szContent, pNames[i]), makeWav(pSounds[i]));
            }
            pEntries["gameaudio.dat"] = pFile.getBuffer();
        }

        /// <summary>
        /// Adds a sine tone gliding from fFrom to fTo Hz, with short fades at both ends.
        /// </summary>
        static void addTone(float[] pMix, float fStart, float fLength, float fFrom, float fTo, float fVolume)
        {
            int iStart = (int)(fStart * SAMPLE_RATE), iCount = (int)(fLength * SAMPLE_RATE);
            int iFade = Math.Min(iCount / 2, SAMPLE_RATE / 100);
            double fPhase = 0.0;
            for (int i = 0; i < iCount && iStart + i < pMix.Length; ++i)
            {
                float t = (float)i / iCount;
                fPhase += 2.0 * Math.PI * (fFrom + (fTo - fFrom) * t) / SAMPLE_RATE;
                float fEnvelope = Math.Min(1.0f, Math.Min(i, iCount - 1 - i) / (float)iFade) * (1.0f - 0.5f * t);
                pMix[iStart + i] += (float)Math.Sin(fPhase) * fVolume * fEnvelope;
            }
        }

        static short[] toPcm(float[] pMix)
        {
            short[] pPcm = new short[pMix.Length];
            for (int i = 0; i < pMix.Length; ++i)
                pPcm[i] = (short)(Math.Clamp(pMix[i], -1.0f, 1.0f) * 32767);
            return pPcm;
        }

        static short[] makeSuccess()
        {
            float[] pMix = new float[(int)(0.35f * SAMPLE_RATE)];
            addTone(pMix, 0.0f, 0.12f, 523.0f, 523.0f, 0.5f);
            addTone(pMix, 0.12f, 0.23f, 784.0f, 784.0f, 0.5f);
            return toPcm(pMix);
        }

        static short[] makeJump()
        {
            float[] pMix = new float[(int)(0.08f * SAMPLE_RATE)];
            addTone(pMix, 0.0f, 0.08f, 500.0f, 900.0f, 0.4f);
            return toPcm(pMix);
        }

        static short[] makeClick()
        {
            float[] pMix = new float[(int)(0.025f * SAMPLE_RATE)];
            addTone(pMix, 0.0f, 0.025f, 1500.0f, 1200.0f, 0.4f);
            return toPcm(pMix);
        }

        static short[] makeFail()
        {
            float[] pMix = new float[(int)(0.45f * SAMPLE_RATE)];
            addTone(pMix, 0.0f, 0.45f, 440.0f, 200.0f, 0.5f);
            return toPcm(pMix);
        }

        /// <summary>
        /// Four seconds of soft quarter-second notes; each note fades in and out, so the loop joins.
        /// </summary>
        static short[] makeMusic()
        {
            float[] pNotes = { 262, 330, 392, 330, 294, 349, 440, 349, 262, 330, 392, 523, 392, 330, 294, 247 };
            float[] pMix = new float[(int)(pNotes.Length * 0.25f * SAMPLE_RATE)];
            for (int i = 0; i < pNotes.Length; ++i)
            {
                addTone(pMix, i * 0.25f, 0.25f, pNotes[i], pNotes[i], 0.15f);
                addTone(pMix, i * 0.25f, 0.25f, pNotes[i] * 0.5f, pNotes[i] * 0.5f, 0.1f);
            }
            return toPcm(pMix);
        }

        /// <summary>
        /// A RIFF WAVE file (little-endian): 16-bit PCM, mono, SAMPLE_RATE.
        /// </summary>
        static byte[] makeWav(short[] pPcm)
        {
            MemoryStream pStream = new MemoryStream();
            BinaryWriter pWriter = new BinaryWriter(pStream);
            pWriter.Write(Encoding.ASCII.GetBytes("RIFF"));
            pWriter.Write(36 + pPcm.Length * 2);
            pWriter.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            pWriter.Write(16);
            pWriter.Write((short)1);
            pWriter.Write((short)1);
            pWriter.Write(SAMPLE_RATE);
            pWriter.Write(SAMPLE_RATE * 2);
            pWriter.Write((short)2);
            pWriter.Write((short)16);
            pWriter.Write(Encoding.ASCII.GetBytes("data"));
            pWriter.Write(pPcm.Length * 2);
            foreach (short s in pPcm)
                pWriter.Write(s);
            pWriter.Flush();
            return pStream.ToArray();
        }

        ////////////////////////////////////////////////////////////////////////
        // Splash
        ////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// An uncompressed XNB (little-endian) holding one flat-colour Texture2D, SurfaceFormat.Color,
        /// one mip level. The game stretches it over the screen.
        /// </summary>
        static byte[] makeSplash(int iWidth, int iHeight, byte r, byte g, byte b)
        {
            MemoryStream pStream = new MemoryStream();
            BinaryWriter pWriter = new BinaryWriter(pStream);
            pWriter.Write(Encoding.ASCII.GetBytes("XNBw"));
            pWriter.Write((byte)5);
            pWriter.Write((byte)0);
            pWriter.Write(0);
            pWriter.Write7BitEncodedInt(1);
            pWriter.Write("Microsoft.Xna.Framework.Content.Texture2DReader, Microsoft.Xna.Framework.Graphics, Version=4.0.0.0, Culture=neutral, PublicKeyToken=842cf8be1de50553");
            pWriter.Write(0);
            pWriter.Write7BitEncodedInt(0);
            pWriter.Write7BitEncodedInt(1);
            pWriter.Write(0);
            pWriter.Write(iWidth);
            pWriter.Write(iHeight);
            pWriter.Write(1);
            pWriter.Write(iWidth * iHeight * 4);
            for (int i = 0; i < iWidth * iHeight; ++i)
            {
                pWriter.Write(r);
                pWriter.Write(g);
                pWriter.Write(b);
                pWriter.Write((byte)255);
            }
            pWriter.Flush();
            byte[] pXnb = pStream.ToArray();
            BitConverter.GetBytes(pXnb.Length).CopyTo(pXnb, 6);
            return pXnb;
        }

        ////////////////////////////////////////////////////////////////////////
        // Intro levels
        ////////////////////////////////////////////////////////////////////////

        // Directions as escPlayer numbers them: 0 left, 1 right, 2 up, 3 down.
        static readonly int[] DX = { -1, 1, 0, 0 };
        static readonly int[] DY = { 0, 0, -1, 1 };

        static int opposite(int iDir)
        {
            return iDir ^ 1;
        }

        /// <summary>
        /// intro_N.dat: u32 count; count x { u8 x; u8 y }, the path in play order from the start.
        /// Built backwards from the last tile, as createRandomLevel does: a tile put in front of the
        /// path must see the path's first tile as the nearest tile in that line (every later tile is
        /// still lit when that hop is made), and no hop may go straight back. The box matches the
        /// level's intro mode (EscapeGameManager.initSavedLevel), whose tiles are larger or smaller.
        /// </summary>
        static byte[] makeIntroLevel(int iLevel)
        {
            int iCount = 3 + iLevel * 12 / (INTRO_LEVELS - 1);
            int iBoxW, iBoxH;
            switch (iLevel)
            {
                case 16:
                case 18:
                    iBoxW = 10; iBoxH = 9;
                    break;
                case 3:
                case 4:
                case 13:
                case 14:
                case 15:
                case 17:
                case 19:
                    iBoxW = 8; iBoxH = 7;
                    break;
                default:
                    iBoxW = 6; iBoxH = 5;
                    break;
            }
            int iLeft = (GRID - iBoxW) / 2, iTop = (GRID - iBoxH) / 2;

            Random pRandom = new Random(1000 + iLevel);
            List<int[]> pPath;
            do
            {
                pPath = makePath(pRandom, iCount, iLeft, iTop, iBoxW, iBoxH);
            } while (pPath == null);

            if (!checkPath(pPath))
                throw new Exception("intro level " + iLevel + " does not play as stored");

            FileIO pFile = FileIO.createInstance((uint)(4 + iCount * 2));
            pFile.writeInt((uint)iCount);
            foreach (int[] p in pPath)
            {
                pFile.writeByte((byte)p[0]);
                pFile.writeByte((byte)p[1]);
            }
            return pFile.getBuffer();
        }

        static List<int[]> makePath(Random pRandom, int iCount, int iLeft, int iTop, int iBoxW, int iBoxH)
        {
            bool[,] pUsed = new bool[GRID, GRID];
            List<int[]> pPath = new List<int[]>();
            int x = iLeft + pRandom.Next(iBoxW), y = iTop + pRandom.Next(iBoxH);
            pPath.Add(new int[] { x, y });
            pUsed[x, y] = true;
            // The direction of the hop out of the path's first tile; -1 before any.
            int iNextDir = -1;

            while (pPath.Count < iCount)
            {
                List<int[]> pChoices = new List<int[]>();
                for (int iDir = 0; iDir < 4; ++iDir)
                {
                    if (iNextDir >= 0 && iDir == opposite(iNextDir))
                        continue;
                    // The new tile lies against the hop's direction, with no path tile between.
                    for (int iDist = 1; ; ++iDist)
                    {
                        int nx = x - DX[iDir] * iDist, ny = y - DY[iDir] * iDist;
                        if (nx < iLeft || nx >= iLeft + iBoxW || ny < iTop || ny >= iTop + iBoxH || pUsed[nx, ny])
                            break;
                        pChoices.Add(new int[] { nx, ny, iDir });
                    }
                }
                if (pChoices.Count == 0)
                    return null;
                int[] c = pChoices[pRandom.Next(pChoices.Count)];
                x = c[0];
                y = c[1];
                iNextDir = c[2];
                pUsed[x, y] = true;
                pPath.Insert(0, new int[] { x, y });
            }
            return pPath;
        }

        /// <summary>
        /// Plays the path by the game's rules (escPlayer.GetNextTile, GoLeft..GoDown): each hop lands
        /// on the nearest lit tile in a row or column, never straight back; the tile left goes dark;
        /// one tile left wins.
        /// </summary>
        static bool checkPath(List<int[]> pPath)
        {
            bool[,] pLit = new bool[GRID, GRID];
            foreach (int[] p in pPath)
                pLit[p[0], p[1]] = true;
            int iLast = -1;
            for (int i = 0; i + 1 < pPath.Count; ++i)
            {
                int x = pPath[i][0], y = pPath[i][1];
                int iDir = -1;
                for (int d = 0; d < 4; ++d)
                {
                    int[] n = nearestLit(pLit, x, y, d);
                    if (n != null && n[0] == pPath[i + 1][0] && n[1] == pPath[i + 1][1])
                        iDir = d;
                }
                if (iDir < 0 || (iLast >= 0 && iDir == opposite(iLast)))
                    return false;
                pLit[x, y] = false;
                iLast = iDir;
            }
            int iLeft = 0;
            foreach (bool b in pLit)
                iLeft += b ? 1 : 0;
            return iLeft == 1;
        }

        static int[] nearestLit(bool[,] pLit, int x, int y, int iDir)
        {
            for (int nx = x + DX[iDir], ny = y + DY[iDir]; nx >= 0 && nx < GRID && ny >= 0 && ny < GRID; nx += DX[iDir], ny += DY[iDir])
            {
                if (pLit[nx, ny])
                    return new int[] { nx, ny };
            }
            return null;
        }
    }
}
