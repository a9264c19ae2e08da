/*
 * Gives each UI screen configuration its own short id, numbered 0 to 8, so that code can pick a
 * layout by number.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Escape
{
	internal class UIConstants
	{
		/// <summary>
		/// The values run without gaps from zero, so a new entry would take 9 to stay unique.
		/// </summary>
		public const short UICONFIG_MAINMENU = 0;
		public const short UICONFIG_HOWTO = 1;
		public const short UICONFIG_MODESELECT = 2;
		public const short UICONFIG_PAUSEMENU = 3;
		public const short UICONFIG_INGAMEHUD = 4;
		public const short UICONFIG_OPTIONSMENU = 5;
		public const short UICONFIG_RESUMESCREEN = 6;
		public const short UICONFIG_GENERICPOPUP = 7;
		public const short UICONFIG_UPSELLPOPUP = 8;
	}
}
