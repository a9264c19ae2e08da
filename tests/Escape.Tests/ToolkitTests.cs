/*
 * Runs the toolkit's random numbers, texture wrappers, buttons, images and texts against the
 * engine of the shared running game. Graphics objects are created and disposed inside m_pGame.Do.
 * Private fields are read by reflection, and the engine state that a test swaps out, such as its
 * sprite library or a font, is put back in a finally block so later tests in the collection see
 * the game unchanged.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Escape;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

namespace Escape.Tests
{
    /// <summary>
    /// The toolkit's random numbers, textures, buttons, images and texts, over the running game's
    /// engine (its fonts, sprite library and graphics device).
    /// </summary>
    [Collection(GameCollection.NAME)]
    public class ToolkitTests
    {
        /// <summary>
        /// Binding flags for the private instance fields read by reflection.
        /// </summary>
        private const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.NonPublic;
        private readonly GameFixture m_pGame;

        public ToolkitTests(GameFixture pFixture)
        {
            m_pGame = pFixture;
            // Only makes sure the game is running; unlike RuleTests, this does not go back to the
            // menu.
            m_pGame.EnsureStarted();
        }

        [Fact]
        public void TheDefaultConstructorSeedsTheGenerator()
        {
            itlRandomNumber pRandom = new itlRandomNumber();
            HashSet<int> pValues = new HashSet<int>();
            for (int i = 0; i < 10; ++i) pValues.Add(pRandom.fastRandInt());
            // Ten draws that are all equal would mean the generator was not seeded.
            Assert.True(pValues.Count > 1, "every draw the same");
            Assert.NotEqual(0.5f, pRandom.fastRandFloat());
        }

        /// <summary>
        /// NoInlining keeps the wrapper's only reference inside this method, so it can be collected
        /// once the method returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void wrapAndDrop(Texture2D pTexture)
        {
            Assert.NotNull(itlTexture.createInstance(pTexture));
        }

        [Fact]
        public void ATextureHandedToAWrapperOutlivesTheWrapper()
        {
            Texture2D pTexture = null;
            m_pGame.Do(delegate { pTexture = new Texture2D(MainApp.graphics.GraphicsDevice, 4, 4); });
            wrapAndDrop(pTexture);
            // Collecting and waiting for finalizers runs any wrapper finalizer before the texture
            // is checked.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // The wrapper must not dispose a texture it was handed; the test disposes it itself
            // below.
            Assert.False(pTexture.IsDisposed);
            m_pGame.Do(delegate { pTexture.Dispose(); });
        }

        [Fact]
        public void AReleaseOutsideAButtonFiresEndOutsideAndOneInsideEndInside()
        {
            List<string> pEvents = new List<string>();
            itrUIObjectButton pButton = itrUIObjectButton.createInstance(null, new Vector2(100, 60), new Vector2(240, 400));
            pButton.setEvent(delegate { pEvents.Add("inside"); }, itrUIObjectButton.EventType.END_INSIDE);
            pButton.setEvent(delegate { pEvents.Add("outside"); }, itrUIObjectButton.EventType.END_OUTSIDE);
            // HUD points become touch coordinates through HudToTouch; (240, 400) is the inside
            // point and (240, 700) the outside one.
            Vector2 vIn = GameFixture.HudToTouch(new Vector2(240, 400));
            Vector2 vOut = GameFixture.HudToTouch(new Vector2(240, 700));

            // Each round presses inside with touch id 3 and releases with the same id, first
            // inside and then outside.
            foreach (Vector2 vRelease in new[] { vIn, vOut })
            {
                bool bValid = false;
                pButton.HandleInputBegan(new TouchCollection(new[] { new TouchLocation(3, TouchLocationState.Pressed, vIn) }), ref bValid);
                Assert.True(bValid, "the press is taken");
                pButton.HandleInputEnd(new TouchCollection(new[] { new TouchLocation(3, TouchLocationState.Released, vRelease) }));
            }
            // The inside release fires only END_INSIDE and the outside release fires only
            // END_OUTSIDE, in that order.
            Assert.Equal(new[] { "inside", "outside" }, pEvents);
        }

        private static itlTexture texture(itrUIObjectImage pImage)
        {
            return (itlTexture)typeof(itrUIObjectImage).GetField("m_pTextureNormal", FIELDS).GetValue(pImage);
        }

        [Fact]
        public void ImagesSetByHashWithoutAnArchiveOrTextureFallBackWithoutFailing()
        {
            // animated, with no archive, on an image never animated before
            itrUIObjectImage pImage = itrUIObjectImage.createInstance(new Vector2(50, 50), new Vector2(100, 100), null);
            // An animated image with no archive must leave its texture null rather than fail.
            pImage.setImage(0x1234, null, false, 3, 0, true);
            Assert.Null(texture(pImage));

            // static, whose set's texture the sprite library cannot load: the image hash table's
            // texture for that set (the sprite library here has sets 0 and 1 and no PNGs)
            FieldInfo pLibraryField = typeof(EngineManager).GetField("m_pSpriteSets", FIELDS);
            object pGameLibrary = pLibraryField.GetValue(EngineManager.Instance);
            itlTexture pHashTexture = null;
            m_pGame.Do(delegate { pHashTexture = itlTexture.createInstance(new Texture2D(MainApp.graphics.GraphicsDevice, 4, 4)); });
            try
            {
                pLibraryField.SetValue(EngineManager.Instance, SpriteFontTests.s_pLibrary);
                // Registers a texture for set 1 in the image hash table; setting the image from
                // set 1 must fall back to this texture.
                EngineManager.Instance.setImage(pHashTexture, 1);
                m_pGame.Do(delegate { pImage.setImage(0x1234, EngineManager.Instance.g_szPakFile, false, 1, 0); });
                Assert.Same(pHashTexture, texture(pImage));
            }
            finally
            {
                // Restores the game's library and clears the registered images before disposing
                // the test texture.
                pLibraryField.SetValue(EngineManager.Instance, pGameLibrary);
                EngineManager.Instance.unloadImages();
                m_pGame.Do(delegate { pHashTexture.m_texture.Dispose(); });
            }
        }

        private static Font font(itrUIObjectText pText)
        {
            return (Font)typeof(itrUIObjectText).GetField("m_pFont", FIELDS).GetValue(pText);
        }

        [Fact]
        public void TextsFindTheirFontLateWhenSetBeforeTheFontIsThere()
        {
            // a width and a string before any font: the string is kept and drawn with font 0
            itrUIObjectText pText = itrUIObjectText.createInstance(8, null);
            pText.setWidth(40);
            pText.setText("Hello world");
            Assert.Equal("Hello world", pText.getString());
            // A text with no font yet keeps its string and uses font 0 from the library.
            Assert.Same(EngineManager.Instance.GetFontLibrary()[0], font(pText));

            // a layout's font index that the library does not hold yet is kept for the lookup
            List<Font> pFonts = EngineManager.Instance.GetFontLibrary();
            // The last font is removed, so setFont is given an index the library does not hold
            // yet.
            int iLast = pFonts.Count - 1;
            Assert.True(iLast > 0, "a second font");
            Font pLast = pFonts[iLast];
            itrUIObjectText pLate = itrUIObjectText.createInstance(8, null);
            pFonts.RemoveAt(iLast);
            try
            {
                pLate.setFont(iLast);
            }
            finally
            {
                // The font is put back even if setFont throws, so later tests see the full
                // library.
                pFonts.Add(pLast);
            }
            pLate.setText("Late");
            // The stored index is looked up when the text is set, after the font is back in the
            // library.
            Assert.Same(pLast, font(pLate));
        }
    }
}
