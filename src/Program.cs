using System;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Escape
{
    /// <summary>
    /// The start. On the phone the game drew an 800x480 landscape picture that the phone showed
    /// turned by 90 degrees on its 480x800 portrait screen, and its shell told the game when it was
    /// launched, left and returned to. Here a 480x800 window, its focus and PhoneScreen do the same.
    /// </summary>
    public static class Program
    {
        public const int SCREEN_WIDTH = 480;
        public const int SCREEN_HEIGHT = 800;

        [STAThread]
        static void Main()
        {
            using (MainApp pApp = createInstance())
            {
                pApp.Run();
            }
        }

        public static MainApp createInstance()
        {
            MainApp pApp = new PhoneScreen();
            MainApp.graphics.IsFullScreen = false;
            MainApp.graphics.PreferredBackBufferWidth = SCREEN_WIDTH;
            MainApp.graphics.PreferredBackBufferHeight = SCREEN_HEIGHT;
            pApp.Deactivated += delegate { PhoneApplicationService.Current.raiseDeactivated(); };
            pApp.Activated += delegate { PhoneApplicationService.Current.raiseActivated(); };
            return pApp;
        }

        /// <summary>
        /// Stand-in for the phone's display: the game draws into an 800x480 landscape target, shown
        /// turned by 90 degrees in the window (landscape left edge at the window's bottom).
        /// </summary>
        private class PhoneScreen : MainApp
        {
            private RenderTarget2D m_pLandscape;
            private SpriteBatch m_pSpriteBatch;

            /// <summary>
            /// The landscape target is set while MainApp.Initialize reads the viewport, and
            /// Launching is raised once it has run, before the first Update.
            /// </summary>
            protected override void Initialize()
            {
                m_pLandscape = new RenderTarget2D(GraphicsDevice, SCREEN_HEIGHT, SCREEN_WIDTH, false, SurfaceFormat.Color, DepthFormat.None);
                m_pSpriteBatch = new SpriteBatch(GraphicsDevice);
                GraphicsDevice.SetRenderTarget(m_pLandscape);
                base.Initialize();
                GraphicsDevice.SetRenderTarget(null);
                PhoneApplicationService.Current.raiseLaunching();
            }

            protected override bool BeginDraw()
            {
                GraphicsDevice.SetRenderTarget(m_pLandscape);
                return base.BeginDraw();
            }

            protected override void EndDraw()
            {
                GraphicsDevice.SetRenderTarget(null);
                m_pSpriteBatch.Begin();
                m_pSpriteBatch.Draw(m_pLandscape, new Vector2(0, SCREEN_HEIGHT), null, Color.White, -MathHelper.PiOver2, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                m_pSpriteBatch.End();
                base.EndDraw();
            }
        }
    }
}
