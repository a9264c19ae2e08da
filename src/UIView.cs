using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Escape.Utility
{
	/// <summary>
	/// Base node of the layout-file UI system (UIViewController); UIButton is its only subclass
	/// and nothing creates one.
	/// </summary>
	public class UIView
	{
		/// <summary>
		/// Radians to degrees.
		/// </summary>
		public const float RTOD = 180.0f / MathHelper.Pi;
		
		protected UIViewController m_pViewController;
		protected SpriteImage m_pImage;
		protected Color m_color = Color.White;
		
		protected bool m_bSelectable;
		protected bool m_bIsSelected;
		protected bool m_bContainsTouch;
		protected bool m_bStrikeOut;
		
		protected Vector2 m_tapPosition;
		protected Vector2 m_size;
		protected Vector2 m_worldPosition;
		protected Vector2 m_worldScale = Vector2.One;
		protected float m_worldRot;
		
		/// <summary>
		/// Takes the app, content manager and a layout file name, as UIViewController does; this
		/// constructor does nothing with them.
		/// </summary>
		public UIView( MainApp pApp, ContentManager pContentManager, string pFilename )
		{
		}
		
		public virtual void Update( GameTime pTime )
		{
		}
		
		public virtual void Render()
		{
		}
		
		public Vector2 getCachedWorldPosition()
		{
			return m_worldPosition;
		}
		
		public Vector2 getWorldScale()
		{
			return m_worldScale;
		}
	}
}
