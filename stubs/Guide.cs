// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices.Guide (Windows Phone 7): the phone's
// licence, Marketplace and system dialogs. Nothing is bought and no dialog is shown here.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        Alert,
    };

    public static class Guide
    {
        /// <summary>
        /// True: the game is an unpaid trial. Only a test's own call may set it false.
        /// </summary>
        public static bool SimulateTrialMode { get; set; } = true;

        /// <summary>
        /// How many times the game asked for the Marketplace page.
        /// </summary>
        public static int MarketplaceRequestCount { get; private set; }

        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        public static bool IsVisible
        {
            get { return false; }
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
            MarketplaceRequestCount++;
        }

        // No dialog is shown, so no callback comes; EndShowMessageBox gives no choice.
        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons,
            int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            return null;
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return null;
        }

        // No keyboard is shown; EndShowKeyboardInput reports it cancelled.
        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description,
            string defaultText, AsyncCallback callback, object state)
        {
            return null;
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return null;
        }
    }

    public class GameUpdateRequiredException : Exception
    {
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game)
        {
        }
    }
}
