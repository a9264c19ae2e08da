using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Escape.Utility
{
	/// <summary>
	/// A texture drawn through a SpriteBatch at a given size (UIButton's images).
	/// </summary>
	public class SpriteImage
	{
		private Texture2D m_pTexture;
		
		public SpriteImage( Texture2D pTexture )
		{
			m_pTexture = pTexture;
		}
		
		/// <summary>
		/// The texture is stretched to vSize, then scaled by vScale, turned by fRot about vOrigin.
		/// </summary>
		public void Draw( SpriteBatch pBatch, Vector2 vPos, Vector2 vSize, float fRot, Vector2 vOrigin, Color oColor, Vector2 vScale )
		{
			Vector2 vFinalScale = new Vector2( vSize.X / m_pTexture.Width * vScale.X, vSize.Y / m_pTexture.Height * vScale.Y );
			
			pBatch.Draw( m_pTexture, vPos, null, oColor, fRot, vOrigin, vFinalScale, SpriteEffects.None, 0.0f );
		}
	}
}
