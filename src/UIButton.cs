/*
 * Draws a UI view as a button whose sprite depends on its selection state, with an optional
 * highlight sprite drawn beneath it. The setters store the sprites, and Render picks among them
 * each frame before passing on to the base view's rendering.
 */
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
	public class UIButton : UIView
	{
		
		SpriteImage m_pNormalImage;
		SpriteImage m_pPressedImage;
		SpriteImage m_pSelectableImage;
		
		
		public UIButton( MainApp pApp, ContentManager pContentManager, string pFilename ) : 
			base( pApp, pContentManager, pFilename )
		{
			// White leaves the normal and pressed sprites untinted until m_color changes; the
			// highlight sprite is always drawn in white.
			m_color = Color.White;
			
			m_pPressedImage = null;
			m_pSelectableImage = null;
			
			m_bSelectable = false;
			m_bIsSelected = false;
			
			m_bContainsTouch = false;
			
			m_bStrikeOut = false;
		}
		
		
		public void setImage( SpriteImage pImage )
		{
			m_pNormalImage = pImage;
		}
		
		public void setPressedImage( SpriteImage pPressedImage )
		{
			m_pPressedImage = pPressedImage;
		}
		
		public void setSelectableImage( SpriteImage pSelectableImage )
		{
			m_pSelectableImage = pSelectableImage;
		}

		
		public override void Update( GameTime pTime )
		{
			base.Update( pTime );
		}
		
		public override void Render()
		{	
			
			SpriteBatch pBatch = m_pViewController.getSpriteBatch;
			
			Vector2 vPosition = getCachedWorldPosition();
			Vector2 vTap = m_tapPosition;
									
			Vector2 vWorldScale = getWorldScale();
			Vector2 vSize = m_size;
			
			float fRads = m_worldRot * RTOD;
			
			// Every sprite below is drawn at the cached world position moved by the view's size.
			vPosition += vSize;
			
			// A base image wins: when it is set, none of the button's own sprites are drawn.
			if( m_pImage != null )
			{
				m_pImage.Draw( pBatch, vPosition, vSize, fRads, vTap, m_color, vWorldScale );
			}
			else
			if( m_pNormalImage != null && m_bIsSelected == false )
			{
				if( m_pSelectableImage != null )
				{
					m_pSelectableImage.Draw( pBatch, vPosition, vSize, fRads, vTap, Color.White, vWorldScale );
				}
			
				// - vSize removed, kind of a hack, but positions are node-relative
				// , ignore BasicTransform
				// we only use absolute / final
				m_pNormalImage.Draw( pBatch, vPosition, vSize, fRads, vTap, m_color, vWorldScale );
			}
			else
			if( m_pPressedImage != null && m_bIsSelected == true )
			{
				// Reached only when the button is selected and has a pressed sprite; a selected
				// button without one draws none of its own sprites.
				if( m_pSelectableImage != null )
				{
					m_pSelectableImage.Draw( pBatch, vPosition, vSize, fRads, vTap, Color.White, vWorldScale );
				}
			
				m_pPressedImage.Draw( pBatch, vPosition, vSize, fRads, vTap, m_color, vWorldScale );
			}
			
			base.Render();
		}
		
		
	}
}
