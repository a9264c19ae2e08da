/*
 * Rasterizes the printable ASCII glyphs of one TrueType font into a single shared coverage buffer
 * laid out as a grid of cells, then derives two RGBA sheets from it (plain, and with a dark
 * outline), PNG-encodes both, and writes a font table. AddTo drives everything in order: load the
 * font, find the scale and baseline, draw each glyph into its cell, then makeSheet and writePng
 * for each sheet, and finally font.flb. Both fonts share one coverage buffer and one advance
 * table, so their glyphs sit at the same places.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Escape;
using StbImageWriteSharp;
using StbTrueTypeSharp;

namespace DataGen
{
    /// <summary>
    /// Renders the two fonts' glyph sheets (sprite12.png normal, sprite13.png stroked) from DejaVu
    /// Sans and writes font.flb. A sheet is 16 cells of 32x40 per row, chars 32..126, index c - 32.
    /// </summary>
    static class Fonts
    {
        const string FONT_FILE = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";
        const int CELL_W = 32;
        const int CELL_H = 40;
        const int CELLS_PER_ROW = 16;
        const int FIRST_CHAR = 32;
        const int CHAR_COUNT = 95;
        const int SHEET_W = CELL_W * CELLS_PER_ROW;
        /// <summary>
        /// Rows are rounded up: (95 + 15) / 16 = 6 rows, so the sheet is 512 x 240 pixels.
        /// </summary>
        const int SHEET_H = CELL_H * ((CHAR_COUNT + CELLS_PER_ROW - 1) / CELLS_PER_ROW);
        const float GLYPH_HEIGHT = 28.0f;
        // Pen origin inside a cell: a little room on the left for the outline and negative bearings.
        const int ORIGIN_X = 3;
        const int OUTLINE = 2;
        /// <summary>
        /// Grey level (out of 255) of outline pixels, so the stroke comes out nearly black.
        /// </summary>
        const int OUTLINE_SHADE = 16;

        public static void AddTo(Dictionary<string, byte[]> pEntries)
        {
            StbTrueType.stbtt_fontinfo pFont = StbTrueType.CreateFont(File.ReadAllBytes(FONT_FILE), 0);
            if (pFont == null)
                throw new Exception("cannot read " + FONT_FILE);

            // stbtt_ScaleForPixelHeight picks the scale that makes the font's ascent-to-descent
            // span 28 pixels tall.
            float fScale = StbTrueType.stbtt_ScaleForPixelHeight(pFont, GLYPH_HEIGHT);
            int iAscent, iDescent, iLineGap;
            unsafe
            {
                StbTrueType.stbtt_GetFontVMetrics(pFont, &iAscent, &iDescent, &iLineGap);
            }
            // Centres the 28-pixel glyph height in the 40-pixel cell: (40 - 28) / 2 = 6 rows of
            // margin, plus the scaled ascent. With an ascent of 22 pixels the baseline lands 28
            // rows below the cell top.
            int iBaseline = (CELL_H - (int)GLYPH_HEIGHT) / 2 + (int)Math.Round(iAscent * fScale);

            // Coverage of every glyph on one sheet, and each glyph's pixel advance.
            byte[] pCoverage = new byte[SHEET_W * SHEET_H];
            ushort[] pAdvance = new ushort[CHAR_COUNT];
            for (int i = 0; i < CHAR_COUNT; ++i)
            {
                int iChar = FIRST_CHAR + i;
                int iAdvance, iBearing, x0, y0, x1, y1;
                unsafe
                {
                    StbTrueType.stbtt_GetCodepointHMetrics(pFont, iChar, &iAdvance, &iBearing);
                    StbTrueType.stbtt_GetCodepointBitmapBox(pFont, iChar, fScale, fScale, &x0, &y0, &x1, &y1);
                }
                // Recorded before the empty-box check, so blank glyphs such as the space still get
                // a width.
                pAdvance[i] = (ushort)Math.Round(iAdvance * fScale);

                int w = x1 - x0, h = y1 - y0;
                // An empty bitmap box leaves the cell fully transparent.
                if (w <= 0 || h <= 0)
                    continue;
                byte[] pGlyph = new byte[w * h];
                unsafe
                {
                    fixed (byte* p = pGlyph)
                        StbTrueType.stbtt_MakeCodepointBitmap(pFont, p, w, h, w, fScale, fScale, iChar);
                }

                int iCellX = (i % CELLS_PER_ROW) * CELL_W, iCellY = (i / CELLS_PER_ROW) * CELL_H;
                for (int y = 0; y < h; ++y)
                {
                    for (int x = 0; x < w; ++x)
                    {
                        // x0 and y0 are offsets from the pen origin, with y0 negative above the
                        // baseline. Pixels falling outside the cell are dropped, so no glyph
                        // bleeds into a neighbouring cell.
                        int cx = ORIGIN_X + x0 + x, cy = iBaseline + y0 + y;
                        if (cx < 0 || cx >= CELL_W || cy < 0 || cy >= CELL_H)
                            continue;
                        pCoverage[(iCellY + cy) * SHEET_W + iCellX + cx] = pGlyph[y * w + x];
                    }
                }
            }

            pEntries["sprite12.png"] = writePng(makeSheet(pCoverage, false));
            pEntries["sprite13.png"] = writePng(makeSheet(pCoverage, true));

            FileIO pFile = FileIO.createInstance((uint)(1 << 12));
            // The two font records differ only in their sprite set (12 or 13). Each record lists
            // the first char, the char count, the line height and the shared advances.
            pFile.writeByte(2);
            for (int iFont = 0; iFont < 2; ++iFont)
            {
                pFile.writeByte((byte)(12 + iFont));
                pFile.writeByte(FIRST_CHAR);
                pFile.writeByte(CHAR_COUNT);
                pFile.writeShort((ushort)CELL_H);
                for (int i = 0; i < CHAR_COUNT; ++i)
                    pFile.writeShort(pAdvance[i]);
            }
            pEntries["font.flb"] = pFile.getBuffer();
        }

        /// <summary>
        /// White glyphs on transparent, alpha premultiplied (the game draws with BlendState.AlphaBlend).
        /// The stroked sheet puts a dark outline, the coverage grown by OUTLINE pixels, under the glyph.
        /// </summary>
        static byte[] makeSheet(byte[] pCoverage, bool bStroked)
        {
            byte[] pRgba = new byte[SHEET_W * SHEET_H * 4];
            for (int y = 0; y < SHEET_H; ++y)
            {
                for (int x = 0; x < SHEET_W; ++x)
                {
                    float fGlyph = pCoverage[y * SHEET_W + x] / 255.0f;
                    float fOutline = 0.0f;
                    if (bStroked)
                    {
                        // Grow only inside the glyph's own cell.
                        int iCellX = x - x % CELL_W, iCellY = y - y % CELL_H;
                        for (int dy = -OUTLINE; dy <= OUTLINE; ++dy)
                        {
                            for (int dx = -OUTLINE; dx <= OUTLINE; ++dx)
                            {
                                int nx = x + dx, ny = y + dy;
                                // This keeps offsets inside a rough disc: the limit is 2*2 + 1 =
                                // 5. Offsets (±1, ±2) and (±2, ±1) pass, but the corners (±2, ±2)
                                // at 8 are left out.
                                if (dx * dx + dy * dy > OUTLINE * OUTLINE + 1
                                    || nx < iCellX || nx >= iCellX + CELL_W || ny < iCellY || ny >= iCellY + CELL_H)
                                    continue;
                                fOutline = Math.Max(fOutline, pCoverage[ny * SHEET_W + nx] / 255.0f);
                            }
                        }
                    }
                    // The outline only shows where the glyph leaves room, and colour is
                    // premultiplied by alpha. Bare outline (glyph 0, outline 1) gives colour 16
                    // and alpha 255. A full glyph gives 255 and 255. On the plain sheet fOutline
                    // is 0, so colour equals alpha equals 255 * coverage.
                    float fUnder = fOutline * (1.0f - fGlyph);
                    byte iColour = (byte)Math.Round(255.0f * fGlyph + OUTLINE_SHADE * fUnder);
                    int o = (y * SHEET_W + x) * 4;
                    pRgba[o] = iColour;
                    pRgba[o + 1] = iColour;
                    pRgba[o + 2] = iColour;
                    // This never exceeds 255, since fGlyph + fOutline * (1 - fGlyph) is at most 1.
                    pRgba[o + 3] = (byte)Math.Round(255.0f * (fGlyph + fUnder));
                }
            }
            return pRgba;
        }

        static byte[] writePng(byte[] pRgba)
        {
            MemoryStream pStream = new MemoryStream();
            new ImageWriter().WritePng(pRgba, SHEET_W, SHEET_H, ColorComponents.RedGreenBlueAlpha, pStream);
            return pStream.ToArray();
        }
    }
}
