using System;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework;

namespace Escape
{
    /// <summary>
    /// The start: the phone's shell ran the game in its 480x800 portrait screen and told it when it
    /// was launched, left and returned to; here a window of that size and its focus do the same.
    /// </summary>
    public static class Program
    {
        [STAThread]
        static void Main()
        {
            using (MainApp pApp = createInstance())
            {
                pApp.Run();
            }
        }

        /// <summary>
        /// Launching is raised from a component's Initialize, which MainApp.Initialize reaches once
        /// its managers are set up and before the first Update.
        /// </summary>
        public static MainApp createInstance()
        {
            MainApp pApp = new MainApp();
            MainApp.graphics.IsFullScreen = false;
            MainApp.graphics.PreferredBackBufferWidth = 480;
            MainApp.graphics.PreferredBackBufferHeight = 800;
            pApp.Components.Add(new ShellLaunch(pApp));
            pApp.Deactivated += delegate { PhoneApplicationService.Current.raiseDeactivated(); };
            pApp.Activated += delegate { PhoneApplicationService.Current.raiseActivated(); };
            return pApp;
        }

        private class ShellLaunch : GameComponent
        {
            public ShellLaunch(Game pGame) : base(pGame)
            {
            }

            public override void Initialize()
            {
                PhoneApplicationService.Current.raiseLaunching();
                base.Initialize();
            }
        }
    }
}
