/*
 * Builds a small archive in memory and writes it to disk, holding a sprite file with two sets and
 * a font file for set 1, then loads a sprite library and a font from it. The library is built once
 * when the class loads and is also used by ToolkitTests. The tests check the UV scale and offset
 * of a sprite without any texture, text widths and pruning with fixed advances, and where
 * FillBuffers puts the vertices for each alignment and scale. No texture is ever loaded, so only
 * sizes, positions and texture coordinates are checked.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using ELVEVIO;
using Escape;
using Xunit;

namespace Escape.Tests
{
    public class SpriteFontTests
    {
        /// <summary>
        /// ARCHIVE is the name of the archive on disk; SPRITES and FONTS are the ids of its two
        /// entries.
        /// </summary>
        private const string ARCHIVE = "spritefont_test";
        private const uint SPRITES = 0x1001;
        private const uint FONTS = 0x1002;
        internal static readonly elvevioSpriteLibrary s_pLibrary = build();

        /// <summary>
        /// An archive with a gamesprite.dat (set 0: a 512x256 sheet of one 64x32 sprite at
        /// (128, 64); set 1: a font sheet of 95 glyphs in 32x40 cells, 16 a row) and a font.flb
        /// for set 1 (advance 20, 'W' 30). No PNG entries: textures stay null.
        /// </summary>
        private static elvevioSpriteLibrary build()
        {
            // Sized exactly: 1 byte for the set count, 19 for set 0 (a 9-byte header, a 2-byte
            // count and one 8-byte rectangle), and 11 plus 95 × 8 for set 1.
            FileIO pSprites = FileIO.createInstance(1 + 19 + 11 + 95 * 8);
            pSprites.writeByte(2);
            // Set 0 header: file name value, compressed flag (1, which getCompressed(0) reports as
            // true), sheet width and sheet height.
            pSprites.writeInt(0xAAAA); pSprites.writeByte(1); pSprites.writeShort(512); pSprites.writeShort(256);
            pSprites.writeShort(1);
            // The single sprite's x, y, width and height in pixels.
            pSprites.writeShort(128); pSprites.writeShort(64); pSprites.writeShort(64); pSprites.writeShort(32);
            pSprites.writeInt(0xBBBB); pSprites.writeByte(0); pSprites.writeShort(512); pSprites.writeShort(256);
            pSprites.writeShort(95);
            for (int i = 0; i < 95; ++i)
            {
                // Glyph i is in column i % 16 and row i / 16; for example, glyph 33 is at (32,
                // 80).
                pSprites.writeShort((ushort)(i % 16 * 32)); pSprites.writeShort((ushort)(i / 16 * 40));
                pSprites.writeShort(32); pSprites.writeShort(40);
            }

            // 1 byte for the font count, a 5-byte header, then one 2-byte advance for each of the
            // 95 glyphs.
            FileIO pFonts = FileIO.createInstance(1 + 5 + 95 * 2);
            pFonts.writeByte(1);
            // Header: sprite set 1, first character 32, 95 glyphs, line height 40.
            pFonts.writeByte(1); pFonts.writeByte(32); pFonts.writeByte(95); pFonts.writeShort(40);
            for (int c = 32; c < 127; ++c)
            {
                pFonts.writeShort((ushort)(c == 'W' ? 30 : 20));
            }

            byte[] pA = pSprites.getBuffer(), pB = pFonts.getBuffer();
            // A 33-byte header: 3 letters, two version bytes and an entry count make 9, plus two
            // 12-byte entries (id, offset, length); the sprite data starts at 33 and the font data
            // follows it.
            FileIO pFile = FileIO.createInstance((uint)(33 + pA.Length + pB.Length));
            foreach (char c in "IGL") pFile.writeByte((byte)c);
            pFile.writeByte(1); pFile.writeByte(1); pFile.writeInt(2);
            pFile.writeInt(SPRITES); pFile.writeInt(33); pFile.writeInt((uint)pA.Length);
            pFile.writeInt(FONTS); pFile.writeInt((uint)(33 + pA.Length)); pFile.writeInt((uint)pB.Length);
            foreach (byte b in pA) pFile.writeByte(b);
            foreach (byte b in pB) pFile.writeByte(b);

            string sDir = Path.Combine(AppContext.BaseDirectory, "Content");
            Directory.CreateDirectory(sDir);
            // The archive is written under Content in the test's base directory before
            // createInstance opens it by the name ARCHIVE.
            File.WriteAllBytes(Path.Combine(sDir, ARCHIVE), pFile.getBuffer());
            return elvevioSpriteLibrary.createInstance(SPRITES, ARCHIVE);
        }

        private static Font font()
        {
            // As EngineManager.SetupLong reads font.flb: a count, then the fonts
            elvevioInputStream pStream = elvevioInputStream.createInstance(FONTS, ARCHIVE);
            // The first byte is the font count, which must be 1 before the single font is read.
            Assert.Equal(1, pStream.readByte());
            return Font.createInstance(pStream, s_pLibrary);
        }

        [Fact]
        public void SpriteSetGivesUVsAndSizeBeforeAnyTexture()
        {
            elvevioSpriteSetData pSet = s_pLibrary.getSpriteSet(0);
            Assert.Equal(0xAAAAu, s_pLibrary.getFileName(0));
            Assert.True(s_pLibrary.getCompressed(0));
            Assert.False(s_pLibrary.getCompressed(1));
            Assert.Equal(64, pSet.getSpriteWidth(0));
            Assert.Equal(32, pSet.getSpriteHeight(0));
            // Scale is sprite size over sheet size: 64/512 and 32/256 both give 0.125.
            Assert.Equal(0.125f, pSet.getScaleU(0));
            Assert.Equal(0.125f, pSet.getScaleV(0));
            // Offset is the sprite's position over sheet size: 128/512 and 64/256 both give 0.25.
            Assert.Equal(0.25f, pSet.getTransformU(0));
            Assert.Equal(0.25f, pSet.getTransformV(0));
            // Checks two of the game's constant helpers against fixed table entries.
            Assert.Equal(SpriteConstants.SP_SETID(1536), (byte)SpriteConstants.eSPRITE.SPRITESET_TITLESCREEN_PHONE);
            Assert.Equal(2, AnimationConstants.ANI_ANIMID(770));
        }

        [Fact]
        public void WidthAndPruning()
        {
            Font pFont = font();
            // 'A' advances 20 and 'W' 30, so the width is 50.
            Assert.Equal(50, pFont.getTextWidth("AW"));
            // A character outside codes 32 to 126 is measured as '?', which advances 20.
            Assert.Equal(20, pFont.getTextWidth("\u00e9"));   // drawn as '?'
            Assert.Equal("Hello", pFont.pruneString("Hello", 100, "..."));
            // Five characters at 20 each fill the 100 width, so "He" plus "..." is the longest
            // result that fits.
            Assert.Equal("He...", pFont.pruneString("Hello world", 100, "..."));
        }

        [Fact]
        public void FillBuffersPlacesOneQuadPerCharacter()
        {
            Font pFont = font();
            VertexPositionColorTexture[] pVerts = new VertexPositionColorTexture[6];
            int iCount = 0, iWidth = 0, iHeight = 0;

            // Left: starts at the box's left edge; the array grows to two quads
            pFont.FillBuffers(ref pVerts, "AB", ref iCount, ref iWidth, ref iHeight,
                Font.Alignment.ALIGN_LEFT, Font.TextAlignment.ALIGN_TEXT_CENTER, 1.0f, 200.0f);
            // Six vertices per character: "AB" gives 12, and the array must have grown past its
            // initial 6.
            Assert.Equal(12, iCount);
            Assert.True(pVerts.Length >= 12);
            Assert.Equal(40, iWidth);
            Assert.Equal(40, iHeight);
            // In a 200-wide box, the left edge is at -100; the 40-high line is centred, from -20
            // to 20 in y.
            Assert.Equal(-100.0f, pVerts[0].Position.X);
            Assert.Equal(-20.0f, pVerts[0].Position.Y);
            Assert.Equal(20.0f, pVerts[1].Position.Y);
            // The second quad starts one advance of 20 later, at -80.
            Assert.Equal(-80.0f, pVerts[6].Position.X);
            // 'A' is glyph 33: column 1, row 2 of the sheet; vertex 1 is its top-left
            Assert.Equal(32.0f / 512, pVerts[1].TextureCoordinate.X);
            Assert.Equal(80.0f / 256, pVerts[1].TextureCoordinate.Y);

            // Centre, at half scale: centred on the element
            pFont.FillBuffers(ref pVerts, "AB", ref iCount, ref iWidth, ref iHeight,
                Font.Alignment.ALIGN_CENTER, Font.TextAlignment.ALIGN_TEXT_CENTER, 0.5f, 200.0f);
            Assert.Equal(12, iCount);
            // At scale 0.5 the text is 40 × 0.5 = 20 wide and centred, so it starts at -10.
            Assert.Equal(-10.0f, pVerts[0].Position.X);
            // Vertex 5 is the right edge of the first quad: -10 + 32 × 0.5 = 6.
            Assert.Equal(6.0f, pVerts[5].Position.X);
            Assert.Equal(10.0f, pVerts[1].Position.Y);
        }
    }
}
