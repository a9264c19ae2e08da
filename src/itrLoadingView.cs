/*
 * Builds a six-vertex textured quad once, at creation, from one sprite's rectangle in its sprite
 * set, turned -90 degrees about vCenter. Render draws that quad with the HUD effect, but only
 * after loadImages has loaded the texture and while the view is not hidden. unloadImages drops the
 * texture, so Render skips drawing until loadImages runs again. setAlpha rewrites the colour of
 * all six vertices, so a fade needs no rebuild of the quad.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Escape
{
    /// <summary>
    /// The loading overlay: one full-screen quad of a sprite, faded by alpha and drawn over the
    /// HUD. It holds its own texture between loadImages and unloadImages.
    /// </summary>
    public class itrLoadingView
    {
        private uint m_iFile;
        private bool m_bCompressed;
        private itlTexture m_pTexture;
        private float m_fAlpha = 1.0f;
        private bool m_bHidden;
        private VertexPositionColorTexture[] m_renderVertexData = new VertexPositionColorTexture[6];

        private itrLoadingView()
        {
        }

        /// <summary>
        /// vSize is the quad before it is turned -90 degrees onto the landscape HUD, as the splash
        /// image is.
        /// </summary>
        public static itrLoadingView createInstance(uint iFile, bool bCompressed, byte iSpriteSet, byte iSprite, Vector2 vSize, Vector2 vCenter)
        {
            itrLoadingView pNew = new itrLoadingView();
            pNew.m_iFile = iFile;
            pNew.m_bCompressed = bCompressed;

            elvevioSpriteSetData pSet = EngineManager.Instance.GetSpriteLibrary().getSpriteSet(iSpriteSet);
            // The UV rectangle starts at the sprite's transform and spans its scale; for example,
            // a U transform of 0.25 and a U scale of 0.5 give U from 0.25 to 0.75.
            float fU1 = pSet.getTransformU(iSprite);
            float fV1 = pSet.getTransformV(iSprite);
            float fU2 = fU1 + pSet.getScaleU(iSprite);
            float fV2 = fV1 + pSet.getScaleV(iSprite);

            // Same corner order and UVs as itrUIObjectImage: (-,-) (-,+) (+,+), (-,-) (+,+) (+,-)
            float fHalfW = vSize.X / 2.0f;
            float fHalfH = vSize.Y / 2.0f;
            Vector2[] aCorners = { new Vector2(-fHalfW, -fHalfH), new Vector2(-fHalfW, fHalfH), new Vector2(fHalfW, fHalfH), new Vector2(fHalfW, -fHalfH) };
            // Each UV pairs with the corner at the same index, so the corners at negative Y take
            // V2.
            Vector2[] aUVs = { new Vector2(fU1, fV2), new Vector2(fU1, fV1), new Vector2(fU2, fV1), new Vector2(fU2, fV2) };
            // Corners 0 and 2 are used twice, making two triangles for the TriangleList draw,
            // which has no index buffer.
            int[] aOrder = { 0, 1, 2, 0, 2, 3 };

            physMat22 rot = new physMat22(MathHelper.ToRadians(-90.0f));
            for (int i = 0; i < 6; ++i)
            {
                // Each corner offset is rotated before vCenter is added, so vCenter is a HUD
                // position and is not rotated itself.
                Vector2 vPos = vCenter + MathUtils.physMul(ref rot, aCorners[aOrder[i]]);
                pNew.m_renderVertexData[i].Position = new Vector3(vPos.X, vPos.Y, 0.0f);
                pNew.m_renderVertexData[i].TextureCoordinate = aUVs[aOrder[i]];
            }
            // Vertex colours start as XNA's all-zero Color, so the quad would draw fully
            // transparent without this call.
            pNew.setAlpha(1.0f);

            return pNew;
        }

        public void Render()
        {
            if (m_bHidden || m_pTexture == null)
            {
                return;
            }

            // The landscape HUD transform of itrHudView.Render
            BasicEffect pEffect = MainApp.getInstance.getHudEffect;
            float fHalfW = MainApp.getInstance.getActualScreenWidthHalf();
            float fHalfH = MainApp.getInstance.getActualScreenHeightHalf();
            // Width and height swap here, as in the landscape HUD, so horizontal spans the half
            // height and vertical the half width.
            pEffect.Projection = Matrix.CreateOrthographicOffCenter(-fHalfH, fHalfH, -fHalfW, fHalfW, 0.0f, 10.0f);
            pEffect.World = Matrix.Multiply(Matrix.CreateTranslation(-fHalfW, -fHalfH, 0.0f), PhysicsView.getInstance().m_hudRotMat);
            pEffect.Texture = m_pTexture.m_texture;

            // Non power of two textures need the clamping sampler, as in itrUIObjectImage
            SamplerState pOriginalSampler = MainApp.graphics.GraphicsDevice.SamplerStates[0];
            int iWidth = m_pTexture.m_texture.Width;
            int iHeight = m_pTexture.m_texture.Height;
            // x & (x - 1) is zero only for a power of two; for example, 480 & 479 is 448, so it
            // clamps, while 512 & 511 is 0.
            if ((iWidth & (iWidth - 1)) != 0 || (iHeight & (iHeight - 1)) != 0)
            {
                MainApp.graphics.GraphicsDevice.SamplerStates[0] = MainApp.getInstance.getNonPowerOfTwoSampler;
            }

            pEffect.CurrentTechnique.Passes[0].Apply();
            // Two triangles use all six vertices.
            MainApp.graphics.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, m_renderVertexData, 0, 2);

            MainApp.graphics.GraphicsDevice.SamplerStates[0] = pOriginalSampler;
        }

        public void setAlpha(float fAlpha)
        {
            m_fAlpha = fAlpha;

            // Premultiplied white, like the other HUD elements
            for (int i = 0; i < m_renderVertexData.Length; ++i)
            {
                // Every channel equals alpha, so 0.5 gives (0.5, 0.5, 0.5, 0.5), which is white
                // scaled down for premultiplied blending.
                m_renderVertexData[i].Color = new Color(m_fAlpha, m_fAlpha, m_fAlpha, m_fAlpha);
            }
        }

        public void setHidden(bool bHidden)
        {
            m_bHidden = bHidden;
        }

        public void loadImages()
        {
            // Repeated calls keep the texture already loaded.
            if (m_pTexture == null)
            {
                m_pTexture = itlTexture.createInstance(m_iFile, EngineManager.Instance.g_szPakFile, m_bCompressed);
            }
        }

        public void unloadImages()
        {
            m_pTexture = null;
        }
    }
}
