using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Escape.Utility;

namespace Escape
{
	// this class is the parent for the new UI system
	// it contains config files that dictate how the UI screen is laid out
	// this configuration is edited with Blend, which exports a XAML file we are parsing
	public class UIViewController
	{
		
		/// <summary>
		/// Takes the app, content manager and a layout file name; this constructor does nothing
		/// with them.
		/// </summary>
		public UIViewController( MainApp pApp, ContentManager pContentManager, string pFilename )
		{
			
		}
		
		public SpriteBatch getSpriteBatch { get; }
		
		
		
	}
}
