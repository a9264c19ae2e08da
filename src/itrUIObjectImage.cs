using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;

namespace Escape
{

    /////////////////////////////////////////////////////////////////////////////
    // UI Object Image
    // This is a UI object that controls displaying a image
    // This also overrides the base object
    ////////////////////////////////////////////////////////////////////////////
    public class itrUIObjectImage : itrBaseUIObject
    {
        // Constants
        public const int UI_IMAGE_VERTEX_COUNT = 6;
        /// <summary>
        /// Maximum character count for the title text created with a new image.
        /// </summary>
        public const int TEXT_DEFAULT_MAX_CHARS = 25;


        // Protected Member Variables
        protected bool m_bAnimated;

        // SpriteInfo that contains iSpriteSet, iSpriteId, iAnimationSet
        // iAnimationId, iFrame, iFrameHold
        protected itlAnimationInfo m_pAnimationInfo;

        // Member Variables
        protected Dictionary<byte, Vector2[]> m_pAnimCoordsDictionary;

        // Render and Loaded data
        protected bool m_bLoadedAnimated;
        protected bool m_bImageLoaded;
        protected float m_fRenderMinX;
        protected float m_fRenderMaxX;
        protected float m_fRenderMinY;
        protected float m_fRenderMaxY;
        protected float m_fOpaque;

        // Texture that the sprite id will reference into
        protected itlTexture m_pTextureNormal;

        // UI Text Object that will be attached to the UI Image
        protected itrUIObjectText m_pTitleText;

        /// <summary>
        /// Two triangles of three vertices each make one quad. Vertex order is set in RebuildVerts,
        /// and setupPrecision fills the UV slots in the same order.
        /// </summary>
        protected VertexPositionColorTexture[] m_renderVertexData = new VertexPositionColorTexture[itrUIObjectImage.UI_IMAGE_VERTEX_COUNT];

        // Local and World vertices
        protected Vector2[] m_localVertices = new Vector2[itrUIObjectImage.UI_IMAGE_VERTEX_COUNT];
        protected Vector2[] m_worldVertices = new Vector2[itrUIObjectImage.UI_IMAGE_VERTEX_COUNT];

        /// <summary>
        /// 255 in a sprite set or sprite ID means "no sprite". With 255, UVs use the raw values
        /// with no sprite-set scaling.
        /// </summary>
        protected byte m_iSpriteSet = 255;                            // Which Sprite Set
        protected byte m_iSpriteId = 255;                             // Which Sprite Id

        /// <summary>
        /// The sprite info as read from file. It keeps the loaded values after later setImage calls
        /// replace the current ones.
        /// </summary>
        protected byte m_iLoadedSpriteSet = 255;
        protected byte m_iLoadedSpriteId = 255;

        /// <summary>
        /// Only the X clamp is changed, by setUV. The Y clamp and the repeat amounts are not
        /// changed anywhere in this class.
        /// </summary>
        protected bool m_bClampX = true;
        protected bool m_bClampY = true;
        protected int m_iRepeatAmountX = 1;
        protected int m_iRepeatAmountY = 1;

        // UV coordinates scaled
        protected float m_u1;
        protected float m_v1;
        protected float m_u2 = 1.0f;
        protected float m_v2 = 1.0f;

        /// <summary>
        /// When true, this object is treated as the owner of m_pTextureNormal. It becomes false
        /// when the texture came from the sprite library or the image hash table.
        /// </summary>
        protected bool m_bManageTexture = true;         // Whose responsible for texture?
        protected bool m_bCalcVerts = true;
        protected bool m_bShouldAnimate = true;

        // Properties
        public bool ImageLoaded
        {
            get { return m_bImageLoaded; }
        }

        public bool HasTexture
        {
            get { return m_pTextureNormal != null; }
        }

        public float RenderMinX
        {
            get { return m_fRenderMinX; }
        }

        public float RenderMaxX
        {
            get { return m_fRenderMaxX; }
        }

        public float RenderMinY
        {
            get { return m_fRenderMinY; }
        }

        public float RenderMaxY
        {
            get { return m_fRenderMaxY; }
        }

        // Protected Constructor
        protected itrUIObjectImage(itrHudView pParent)
            : base(pParent)
        {
            m_vDimensions = new Vector2(0, 0);
        }

        // Deconstructor 
        ~itrUIObjectImage()
        {
            if (m_bManageTexture)
                m_pTextureNormal = null;
            m_localVertices = null;
            m_worldVertices = null;
            m_renderVertexData = null;
            m_pTitleText = null;
            m_pAnimationInfo = null;
            ClearAnimationSpriteCoords();
            m_pAnimCoordsDictionary = null;
        }


        #region Public Methods

        /////////////////////////////////////////////////////////////////////////////
        // Construction
        ////////////////////////////////////////////////////////////////////////////
        public static itrUIObjectImage createInstance(Vector2 dimensions, Vector2 center, itrHudView pParent)
        {
            // The new object cannot be null here. The null branch is kept only in the factory's
            // shape.
            itrUIObjectImage pInstance = new itrUIObjectImage(pParent);

            if (pInstance == null)
            {
                return null;
            }

            pInstance.m_vDimensions = dimensions;
            pInstance.m_vCenter = center;

            // Must exist before RebuildVerts, because setupTextureCoords clears and fills this
            // dictionary.
            pInstance.m_pAnimCoordsDictionary = new Dictionary<byte, Vector2[]>();

            // Rebuild vertices
            pInstance.RebuildVerts();

            // Create the text element with default size to start with
            pInstance.m_pTitleText = itrUIObjectText.createInstance(itrUIObjectImage.TEXT_DEFAULT_MAX_CHARS, pParent);
            // The title follows the image centre. setPosition moves it again later.
            pInstance.m_pTitleText.setCenter(pInstance.m_vCenter.X, pInstance.m_vCenter.Y);
            pInstance.m_pTitleText.setAlignment(Font.Alignment.ALIGN_CENTER);
            pInstance.m_pTitleText.setTextAlignment(Font.TextAlignment.ALIGN_TEXT_CENTER);

            // Run through all vertices and set the Color and texture
            // coordinates to a default
            for (int iCountV = 0; iCountV < itrUIObjectImage.UI_IMAGE_VERTEX_COUNT; ++iCountV)
            {
                // Vertex colour starts with straight (not premultiplied) colour and alpha.
                // setColor and setAlpha later write premultiplied channels.
                pInstance.m_renderVertexData[iCountV].Color = new Color(
                    pInstance.m_fRed,
                    pInstance.m_fGreen,
                    pInstance.m_fBlue,
                    pInstance.m_fAlpha);
                pInstance.m_renderVertexData[iCountV].TextureCoordinate = new Vector2(0, 0);
            }

            return pInstance;

        }

        public static itrUIObjectImage createInstance(FileIO pFile, itrHudView pParent)
        {
            itrUIObjectImage pInstance = new itrUIObjectImage(pParent);

            if (pInstance == null)
            {
                return null;
            }

            // Colours are set before LoadData, which reapplies saved colour and alpha on top.
            for (int iCountV = 0; iCountV < itrUIObjectImage.UI_IMAGE_VERTEX_COUNT; ++iCountV)
            {
                pInstance.m_renderVertexData[iCountV].Color = new Color(
                    pInstance.m_fRed,
                    pInstance.m_fGreen,
                    pInstance.m_fBlue,
                    pInstance.m_fAlpha);
                pInstance.m_renderVertexData[iCountV].TextureCoordinate = new Vector2(0, 0);
            }

            // Load File Line by Line
            pInstance.LoadData(pFile, pParent);

            return pInstance;

        }


        /////////////////////////////////////////////////////////////////////////////
        // Render
        /////////////////////////////////////////////////////////////////////////////
        public override void Render(BasicEffect pEffect)
        {
            // A hidden image still renders its title. The title carries its own hidden flag, which
            // setHidden keeps in step.
            if (!m_bHidden)
            {
                // Set the texture
                if (m_pTextureNormal != null)
                {
                    pEffect.Texture = m_pTextureNormal.m_texture;

                    // If animated
                    if (m_bAnimated)
                    {
                        // Convert to something more custom for pre-cooking coordinates
                        if (m_pAnimationInfo.iSpriteId != 255)
                        {
                            // Animated UVs come from the per-sprite cache built in
                            // setupTextureCoords. A sprite ID not in the cache keeps the previous
                            // frame's UVs.
                            for (int iCountV = 0; iCountV < itrUIObjectImage.UI_IMAGE_VERTEX_COUNT; ++iCountV)
                            {
                                // Write the UV coordinates as a lookup via the sprite id
                                if (m_pAnimCoordsDictionary.ContainsKey(m_pAnimationInfo.iSpriteId) == true)
                                {
                                    m_renderVertexData[iCountV].TextureCoordinate.X = m_pAnimCoordsDictionary[m_pAnimationInfo.iSpriteId][iCountV].X;
                                    m_renderVertexData[iCountV].TextureCoordinate.Y = m_pAnimCoordsDictionary[m_pAnimationInfo.iSpriteId][iCountV].Y;
                                }
                            }
                        }
                    }

                    // If texture is not power of two make sure you change the sampler state
                    bool bNonPowerOfTwoTexture = false;
                    SamplerState pOriginalSampler = MainApp.graphics.GraphicsDevice.SamplerStates[0];
                    int iWidth = m_pTextureNormal.m_texture.Width;
                    int iHeight = m_pTextureNormal.m_texture.Height;
                    // x & (x-1) is zero only for powers of two. For example, 256 & 255 = 0, but
                    // 300 & 299 ≠ 0. Such textures get the alternative sampler, and the original
                    // sampler is put back after the draw.
                    if ((iWidth & (iWidth - 1)) != 0 || (iHeight & (iHeight - 1)) != 0)
                    {
                        MainApp.graphics.GraphicsDevice.SamplerStates[0] = MainApp.getInstance.getNonPowerOfTwoSampler;
                        bNonPowerOfTwoTexture = true;
                    }

                    // Apply render states
                    pEffect.CurrentTechnique.Passes[0].Apply();

                    // Render using user primitive
                    MainApp.graphics.GraphicsDevice.DrawUserPrimitives(
                        PrimitiveType.TriangleList,
                        m_renderVertexData,
                        0,
                        UI_IMAGE_VERTEX_COUNT / 3);

                    // Return any sampler states back to its wrap state
                    if (bNonPowerOfTwoTexture)
                    {
                        MainApp.graphics.GraphicsDevice.SamplerStates[0] = pOriginalSampler;
                    }
                }
                else
                {
                    // An untextured quad draws in vertex colour only. Texturing is turned back on
                    // afterwards because the effect is shared with other objects.
                    pEffect.TextureEnabled = false;
                    pEffect.Texture = null;
                    pEffect.CurrentTechnique.Passes[0].Apply();

                    // Render using user primitive
                    MainApp.graphics.GraphicsDevice.DrawUserPrimitives(
                        PrimitiveType.TriangleList,
                        m_renderVertexData,
                        0,
                        UI_IMAGE_VERTEX_COUNT / 3);

                    pEffect.TextureEnabled = true;
                }
            }

            // Render the title
            m_pTitleText.Render(pEffect);
        }

        /////////////////////////////////////////////////////////////////////////////
        // Update
        /////////////////////////////////////////////////////////////////////////////
        public override void Update(float fTimeElapsed)
        {
            // Frames advance only while the image is visible, animated and allowed to animate.
            // Stopped images keep their current frame.
            if (!m_bHidden && m_bAnimated && m_bShouldAnimate)
            {
                if (m_pAnimationInfo != null)
                {
                    m_pAnimationInfo.Update();
                }
            }

            // Check the texture, is it disposed? if so null it
            if (m_pTextureNormal != null
                && m_pTextureNormal.m_texture.IsDisposed)
            {
                // A texture disposed elsewhere is dropped here, so Render falls back to the
                // untextured path instead of using it.
                m_pTextureNormal = null;
            }
        }


        /////////////////////////////////////////////////////////////////////////////
        // Handle Input
        /////////////////////////////////////////////////////////////////////////////
        public override void HandleInputBegan(TouchCollection touches, ref bool bValid)
        {
        }

        public override void HandleInputMove(TouchCollection touches)
        {
        }

        public override void HandleInputEnd(TouchCollection touches)
        {
        }

        public override void HandleInputPersist(
            TouchCollection touches,
            ref bool bValid)
        {
        }


        public void setImage(itlTexture pTexture, byte iSpriteSet, byte iSpriteId)
        {
            setImage(pTexture, iSpriteSet, iSpriteId, false);
        }

        public void setImage(
            itlTexture pTexture,
            byte iSpriteSet,
            byte iSpriteId,
            bool bAnimated)
        {
            // Is the Texture managed by me? If yes delete it
            if (m_bManageTexture && m_pTextureNormal != null)
            {
                // The reference is only cleared. The texture is not disposed here.
                m_pTextureNormal = null;
            }

            m_pTextureNormal = pTexture;

            // A texture without sprite info is managed by me, otherwise it is not
            if ((pTexture != null)
                && (iSpriteSet == 255)
                && (iSpriteId == 255))
            {
                m_bManageTexture = true;
            }
            else
            {
                m_bManageTexture = false;
            }

            // Set the texture info
            m_iSpriteSet = iSpriteSet;
            m_iSpriteId = iSpriteId;

            m_bAnimated = bAnimated;
            if (m_bAnimated)
            {
                if (m_pAnimationInfo == null)
                {
                    m_pAnimationInfo = itlAnimationInfo.createInstance(EngineManager.Instance.GetAnimationLibrary());
                }
                // Re-initialising the animation on every call restarts the loop from the given set
                // and ID, even when an info object already exists.
                m_pAnimationInfo.Init(iSpriteSet, iSpriteId, elvevioAnimationInfo.ePlayType.ANIMATION_ALWAYS_LOOP);
            }

            // Setup texture coordinates
            setupTextureCoords();
        }

        public void setImage(
            uint iFileHash,
            string pszArchive,
            bool bCompressed,
            byte iSpriteSet,
            byte iSpriteId)
        {
            setImage(iFileHash, pszArchive, bCompressed, iSpriteSet, iSpriteId, false);
        }

        public void setImage(
            uint iFileHash,
            string pszArchive,
            bool bCompressed,
            byte iSpriteSet,
            byte iSpriteId,
            bool bAnimated)
        {
            // A null archive clears the texture in either ownership case. The sprite fields and
            // animated flag are still updated below.
            if (pszArchive != null)
            {
                // Is the Texture managed by me? If yes delete it
                if (m_bManageTexture
                    && m_pTextureNormal != null)
                {
                    m_pTextureNormal = null;
                }

                if (bAnimated)
                {
                    if (m_pAnimationInfo == null)
                    {
                        m_pAnimationInfo = itlAnimationInfo.createInstance(EngineManager.Instance.GetAnimationLibrary());
                    }
                    // Load as animated state
                    m_pAnimationInfo.Init(iSpriteSet, iSpriteId, elvevioAnimationInfo.ePlayType.ANIMATION_ALWAYS_LOOP);

                    // Set the sprite set
                    m_pAnimationInfo.iSpriteSetId = EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(iSpriteSet);

                    // Get the texture from the Sprite Library
                    m_pTextureNormal = EngineManager.Instance.GetSpriteLibrary().getTexture(m_pAnimationInfo.iSpriteSetId);
                    // Lookup order: the sprite library, then the image hash table, then a new
                    // texture created from the pak file. Only the last one is owned by this
                    // object.
                    if (m_pTextureNormal == null)
                    {
                        // If I couldn't load it from archive - try from the hash table
                        m_pTextureNormal = EngineManager.Instance.getImage(m_pAnimationInfo.iSpriteSetId);
                        if (m_pTextureNormal == null)
                        {
                            // Create the texture manually
                            m_pTextureNormal = itlTexture.createInstance(
                                EngineManager.Instance.GetSpriteLibrary().getFileName(m_pAnimationInfo.iSpriteSetId),
                                EngineManager.Instance.g_szPakFile,
                                bCompressed);
                            m_bManageTexture = true;
                        }
                        else
                        {
                            // It was managed by the hash table
                            m_bManageTexture = false;
                        }
                    }
                    else
                    {
                        // It was managed by Library
                        m_bManageTexture = false;
                    }
                }

                // Else we assume a generic STATIC NON-ANIMATED texture
                else
                {
                    // The cast to sbyte turns 255 into -1, so this is the same "no sprite" test
                    // used elsewhere.
                    if ((sbyte)iSpriteSet != -1
                        && (sbyte)iSpriteId != -1)
                    {
                        // Get the texture from the Sprite Library
                        m_pTextureNormal = EngineManager.Instance.GetSpriteLibrary().getTexture(iSpriteSet);
                        if (m_pTextureNormal == null)
                        {
                            // If I couldn't load it from archive - try from the hash table
                            m_pTextureNormal = EngineManager.Instance.getImage(iSpriteSet);
                            if (m_pTextureNormal == null)
                            {
                                // Create the texture manually
                                m_pTextureNormal = itlTexture.createInstance(
                                    EngineManager.Instance.GetSpriteLibrary().getFileName(iSpriteSet),
                                    EngineManager.Instance.g_szPakFile,
                                    bCompressed);
                                m_bManageTexture = true;
                            }
                            else
                            {
                                // It was managed by the hash table
                                m_bManageTexture = false;
                            }
                        }
                        else
                        {
                            // It was managed by Library
                            m_bManageTexture = false;
                        }
                    }
                }
            }
            else
            {
                // Please, clear this texture, because a NULL texture was returned

                // Is the Texture managed by me? If yes delete it
                if (m_bManageTexture)
                {
                    if (m_pTextureNormal != null)
                    {
                        m_pTextureNormal = null;
                    }
                }

                // Else just clear the texture
                else
                {
                    if (m_pTextureNormal != null)
                    {
                        m_pTextureNormal = null;
                    }
                }
            }

            // Set the texture info
            m_iSpriteSet = iSpriteSet;
            m_iSpriteId = iSpriteId;

            m_bAnimated = bAnimated;

            // Setup texture coordinates
            setupTextureCoords();
        }

        public void setHidden(bool hidden)
        {
            m_bHidden = hidden;
            // The title is hidden along with the image. Render draws the title even when the image
            // itself is hidden.
            m_pTitleText.setHidden(hidden);
        }

        public virtual void setPosition(Vector2 vPos)
        {
            m_vCenter = vPos;
            m_pTitleText.setCenter(m_vCenter.X, m_vCenter.Y);
            // Only positions are rebuilt. The render min/max bounds are not refreshed here, unlike
            // in setOffset.
            ConvertLocalToWorld(m_vCenter, m_fRotatedAngle);
        }

        public override void setOffset(Vector2 vOffset)
        {
            m_vOffset = vOffset;
            for (int iCountV = 0; iCountV < itrUIObjectImage.UI_IMAGE_VERTEX_COUNT; ++iCountV)
            {
                // The offset is added to the cached world vertices, so no rotation is redone.
                m_renderVertexData[iCountV].Position = new Vector3(
                    m_worldVertices[iCountV].X + m_vOffset.X,
                    m_worldVertices[iCountV].Y + m_vOffset.Y,
                    0.0f);
            }

            // Setup the min and max Rendering values
            SetupRenderMinMax();
        }

        public void setFrame(Vector2 frame)
        {
            m_vDimensions = frame;
            // A new size needs new local vertices, which also refreshes world positions, bounds
            // and UVs.
            RebuildVerts();
        }

        public void setOpaque(float opaque)
        {
            m_fOpaque = opaque;
        }

        public itrUIObjectText getTitleText()
        {
            return m_pTitleText;
        }

        public virtual void setColor(float red, float green, float blue)
        {
            m_fRed = red;
            m_fGreen = green;
            m_fBlue = blue;

            for (int iCountV = 0; iCountV < itrUIObjectImage.UI_IMAGE_VERTEX_COUNT; ++iCountV)
            {
                // Pre-multiplied alpha
                m_renderVertexData[iCountV].Color.R = (Byte)(m_fRed * m_fAlpha * 255.0f);
                m_renderVertexData[iCountV].Color.G = (Byte)(m_fGreen * m_fAlpha * 255.0f);
                m_renderVertexData[iCountV].Color.B = (Byte)(m_fBlue * m_fAlpha * 255.0f);
            }
        }

        public override void setAlpha(float alpha)
        {
            base.setAlpha(alpha);

            // Set the alpha for the vertex colors
            byte iAlpha = (byte)(255.0f * m_fAlpha);
            for (int i = 0; i < itrUIObjectImage.UI_IMAGE_VERTEX_COUNT; ++i)
            {
                m_renderVertexData[i].Color.A = iAlpha;
            }

            // Re-update the color to update it with alpha
            setColor(m_fRed, m_fGreen, m_fBlue);
        }

        public void setTitle(String pString)
        {
            m_pTitleText.setText(pString);
            m_pTitleText.setHidden(m_bHidden);
        }
        public void setRotation(float fDegrees)
        {
            m_pTitleText.setRotation(fDegrees);
            m_fRotatedAngle = MathHelper.ToRadians(fDegrees);
            ConvertLocalToWorld(m_vCenter, m_fRotatedAngle);
        }
        public void setShouldAnimate(bool bAnimate)
        {
            m_bShouldAnimate = bAnimate;
        }
        public void setAnimationFrame(int iFrame)
        {
            if (m_bAnimated && m_pAnimationInfo != null)
            {
                // The animation goes to the requested frame with no time held.
                m_pAnimationInfo.m_iAnimationFrame = (byte)iFrame;
                m_pAnimationInfo.m_iAnimationFrameDuration = 0;
            }
        }


        public void setUV(float u1, float v1, float u2, float v2)
        {
            m_u1 = u1;
            m_u2 = u2;
            m_v1 = v1;
            m_v2 = v2;

            // If my coordinates go beyond 1.0f - disable
            // my clamping state
            if (u1 > 1.0f || u2 > 1.0f)
            {
                m_bClampX = false;
            }
            else
            {
                m_bClampX = true;
            }

            // Setup texture coordinates
            setupTextureCoords();
        }

        /////////////////////////////////////////////////////////////////////////////
        // Load Data
        /////////////////////////////////////////////////////////////////////////////
        public override void LoadData(FileIO pFile, itrHudView pParent)
        {
            // Texture management
            base.LoadData(pFile, pParent);

            // LoadData creates its own dictionary because the file-based factory never does.
            // Without it, setupTextureCoords would fail.
            m_pAnimCoordsDictionary = new Dictionary<byte, Vector2[]>();

            // Load Sprite Set, Sprite ID, Animated
            m_iSpriteSet = (byte)pFile.readInt();
            m_iSpriteId = (byte)pFile.readInt();
            m_bAnimated = pFile.readBool();

            m_iLoadedSpriteSet = m_iSpriteSet;
            m_iLoadedSpriteId = m_iSpriteId;
            m_bLoadedAnimated = m_bAnimated;
            m_bImageLoaded = true;

            // Load the Texture Normal from sprite set
            // Get the texture from the parent
            if (pParent != null)
            {
                bool bCompressed = false;

                // Get it using the new Animated key
                if (m_bAnimated)
                {
                    // Load the Animation info
                    m_pAnimationInfo = itlAnimationInfo.createInstance(pFile, EngineManager.Instance.GetAnimationLibrary());
                    bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(m_pAnimationInfo.iSpriteSetId);

                    // First try from the sprite library
                    m_pTextureNormal = EngineManager.Instance.GetSpriteLibrary().getTexture(m_pAnimationInfo.iSpriteSetId);
                    if (m_pTextureNormal == null)
                    {
                        // If I couldn't load it from archive - try from the hash table
                        m_pTextureNormal = EngineManager.Instance.getImage(m_pAnimationInfo.iSpriteSetId);
                        if (m_pTextureNormal == null)
                        {
                            // When the parent does not load images and no shared texture exists,
                            // the image is marked as not loaded and no texture is created.
                            if (pParent.ShouldLoadImages == true)
                            {
                                // Create the texture manually, creation will be managed here
                                // as the texture manager doesn't actually know about it
                                m_pTextureNormal = itlTexture.createInstance(
                                    EngineManager.Instance.GetSpriteLibrary().getFileName(m_pAnimationInfo.iSpriteSetId),
                                    EngineManager.Instance.g_szPakFile,
                                    bCompressed);
                                m_bManageTexture = true;
                            }
                            else
                            {
                                m_bManageTexture = false;
                                m_bImageLoaded = false;
                            }
                        }
                        else
                        {
                            // It was managed by the hash table
                            m_bManageTexture = false;
                        }
                    }
                    else
                    {
                        // It was managed by Library
                        m_bManageTexture = false;
                    }
                }
                else
                {
                    // Load the old SpriteSet + SpriteID combination
                    if (m_iSpriteSet != 255 && m_iSpriteId != 255)
                    {
                        bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(m_iSpriteSet);

                        // Get the texture from the Sprite Library
                        m_pTextureNormal = EngineManager.Instance.GetSpriteLibrary().getTexture(m_iSpriteSet);
                        if (m_pTextureNormal == null)
                        {
                            // If I couldn't load it from archive - try from the hash table
                            m_pTextureNormal = EngineManager.Instance.getImage(m_iSpriteSet);
                            if (m_pTextureNormal == null)
                            {
                                if (pParent.ShouldLoadImages == true)
                                {
                                    // Create the texture manually, creation will be managed here
                                    // as the texture manager doesn't actually know about it
                                    m_pTextureNormal = itlTexture.createInstance(
                                        EngineManager.Instance.GetSpriteLibrary().getFileName(m_iSpriteSet),
                                        EngineManager.Instance.g_szPakFile,
                                        bCompressed);
                                    m_bManageTexture = true;
                                }
                                else
                                {
                                    m_bManageTexture = false;
                                    m_bImageLoaded = false;
                                }
                            }
                            else
                            {
                                // It was managed by the hash table
                                m_bManageTexture = false;
                            }
                        }
                        else
                        {
                            // It was managed by Library
                            m_bManageTexture = false;
                        }
                    }
                }
            }

            // Load Title
            m_pTitleText = itrUIObjectText.createInstance(pFile, pParent);

            // Sets the U,V coordinates
            // The U,V coordinates may have been changed by saving
            setUV(m_u1, m_v1, m_u2, m_v2);

            // Set the Color
            // The Color may have been changed by saving
            setColor(m_fRed, m_fGreen, m_fBlue);

            // Set the Alpha
            // The Alpha may have been changed by saving
            setAlpha(m_fAlpha);

            // Do I need to rebuild the vertices, I could have read from the file
            if (m_bCalcVerts)
            {
                // Center, Angle have been changed - recalc vertices
                // Also calls setupTextureCoords
                RebuildVerts();
            }
        }


        /////////////////////////////////////////////////////////////////////////////
        // Accessors
        /////////////////////////////////////////////////////////////////////////////
        public override itrBaseUIObject.eUIObjectType getType()
        {
            return itrBaseUIObject.eUIObjectType.UI_TYPE_IMAGE;
        }
        public byte getSpriteSet()
        {
            return m_iSpriteSet;
        }
        public byte getSpriteId()
        {
            return m_iSpriteId;
        }
        public bool getHidden()
        {
            return m_bHidden;
        }

        #endregion

        #region Protected Methods

        /////////////////////////////////////////////////////////////////////////////
        // Protected Methods
        /////////////////////////////////////////////////////////////////////////////
        protected void setupTextureCoords()
        {
            if (m_bAnimated)
            {
                // No animation info, or a set or animation ID of 255, means no animation is chosen.
                // The existing UV cache is then kept unchanged.
                if (m_pAnimationInfo == null || m_pAnimationInfo.m_iAnimationId == 255 || m_pAnimationInfo.m_iAnimationSetId == 255)
                {
                    return;
                }

                Vector2[] pFrameUV = null;

                // Clear old data  
                ClearAnimationSpriteCoords();

                byte iFrameCount =
                    EngineManager.Instance.GetAnimationLibrary().getFrameCount(
                    m_pAnimationInfo.m_iAnimationSetId,
                    m_pAnimationInfo.m_iAnimationId);

                // The frame index is stepped only so that getSpriteId returns each frame's sprite.
                // Each sprite's UVs are computed once, through the render vertices, and cached.
                for (byte i = 0; i < iFrameCount; ++i)
                {
                    m_pAnimationInfo.m_iAnimationFrame = i;

                    // Store the texture coordinates, if they haven't been calced yet
                    if (m_pAnimCoordsDictionary.ContainsKey(m_pAnimationInfo.getSpriteId()) == false)
                    {
                        setupPrecision(m_u1, m_u2, m_v1, m_v2,
                            m_pAnimationInfo.iSpriteSetId, m_pAnimationInfo.getSpriteId());

                        pFrameUV = new Vector2[itrUIObjectImage.UI_IMAGE_VERTEX_COUNT];
                        for (int j = 0; j < itrUIObjectImage.UI_IMAGE_VERTEX_COUNT; ++j)
                        {
                            pFrameUV[j] = new Vector2(m_renderVertexData[j].TextureCoordinate.X,
                                m_renderVertexData[j].TextureCoordinate.Y);
                        }
                        m_pAnimCoordsDictionary.Add(m_pAnimationInfo.getSpriteId(), pFrameUV);
                    }
                }

                // Reset the animation or it never gets reset when run-time changes animation
                m_pAnimationInfo.m_iAnimationFrame = 0;
            }
            else
            {
                if (m_pTextureNormal != null)
                {
                    setupPrecision(m_u1, m_u2, m_v1, m_v2, m_iSpriteSet, m_iSpriteId);
                }
            }
        }

        protected virtual void RebuildVerts()
        {
            // Calculate the half-width and height of the frame
            float fHalfWidth = m_vDimensions.X / 2.0f;
            float fHalfHeight = m_vDimensions.Y / 2.0f;

            // Full screen sized frames are widened by half a pixel
            if (m_vDimensions.X == MainApp.getInstance.getActualScreenHeight())
            {
                fHalfWidth += 0.5f;
            }
            if (m_vDimensions.Y == MainApp.getInstance.getActualScreenWidth())
            {
                fHalfHeight += 0.5f;
            }

            // v0 to v3 go around the quad. The vertex order 0,1,2 and 0,2,3 must match the UV
            // order in setupPrecision.
            Vector2 v0 = new Vector2(-fHalfWidth, -fHalfHeight);
            Vector2 v1 = new Vector2(-fHalfWidth, fHalfHeight);
            Vector2 v2 = new Vector2(fHalfWidth, fHalfHeight);
            Vector2 v3 = new Vector2(fHalfWidth, -fHalfHeight);

            // Triangle 0
            m_localVertices[0] = v0;
            m_localVertices[1] = v1;
            m_localVertices[2] = v2;

            // Triangle 1
            m_localVertices[3] = v0;
            m_localVertices[4] = v2;
            m_localVertices[5] = v3;

            // Convert the local to world data
            ConvertLocalToWorld(m_vCenter, m_fRotatedAngle);

            // Setup the min and max Rendering values
            SetupRenderMinMax();

            // Setup texture coordinates IMPORTANT - as we just rebuilt our verts!
            setupTextureCoords();
        }

        protected void ConvertLocalToWorld(Vector2 vPosition, float fRadAngle)
        {
            // Convert the local to world data
            physMat22 rot = new physMat22(fRadAngle);
            physXForm system = new physXForm(Vector2.Zero, ref rot);

            // Worker vector
            Vector2 vWorldPos = new Vector2(0, 0);

            for (int iCountV = 0; iCountV < itrUIObjectImage.UI_IMAGE_VERTEX_COUNT; ++iCountV)
            {
                // Adjust the local coordinates from the rotated angle and current position
                vWorldPos = vPosition + MathUtils.physMul(ref system, new Vector2(m_localVertices[iCountV].X, m_localVertices[iCountV].Y));

                // Store this information for world coordinates
                m_worldVertices[iCountV] = vWorldPos;

                // Render Positions are offset by certain factor
                m_renderVertexData[iCountV].Position = new Vector3(
                    vWorldPos.X + m_vOffset.X,
                    vWorldPos.Y + m_vOffset.Y,
                    0.0f);
            }
        }

        // Setup precision coordinates
        protected void setupPrecision(float u1, float u2,
            float v1, float v2, /*Scaled UV */
            byte iSpriteSet, byte iSpriteId)
        {
            float fScaleU = 1, fScaleV = 1, fTranslateU = 0, fTranslateV = 0;

            // If have a valid sprite set + id combination, use the scaling factor to
            // be more precise
            if ((iSpriteId != 255) &&
                (iSpriteSet != 255))
            {
                elvevioSpriteLibrary pSpriteLib = EngineManager.Instance.GetSpriteLibrary();
                elvevioSpriteSetData pSpriteSetData = pSpriteLib.getSpriteSet(iSpriteSet);

                fScaleU = pSpriteSetData.getScaleU(iSpriteId);
                fScaleV = pSpriteSetData.getScaleV(iSpriteId);
                fTranslateU = pSpriteSetData.getTransformU(iSpriteId);
                fTranslateV = pSpriteSetData.getTransformV(iSpriteId);
            }

            // If we are not a sprite then just use normal parameters --
            // useful for just writing generic textures such as full-size image renders
            else
            {
                fScaleU = 1.0f;
                fScaleV = 1.0f;
                fTranslateU = 0.0f;
                fTranslateV = 0.0f;
            }

            // Scaled UV = u × scale + translate. For example, u = 1 with scale 0.25 and translate
            // 0.5 gives 0.75. With no sprite, scale is 1 and translate is 0.
            Vector2 vLU = new Vector2(u1 * fScaleU + fTranslateU, v2 * fScaleV + fTranslateV);
            Vector2 vLL = new Vector2(u1 * fScaleU + fTranslateU, v1 * fScaleV + fTranslateV);
            Vector2 vUL = new Vector2(u2 * fScaleU + fTranslateU, v1 * fScaleV + fTranslateV);
            Vector2 vUU = new Vector2(u2 * fScaleU + fTranslateU, v2 * fScaleV + fTranslateV);

            // Adjust V coordinates from top left rendering to bottom left rendering
            m_renderVertexData[0].TextureCoordinate.X = vLU.X;
            m_renderVertexData[0].TextureCoordinate.Y = vLU.Y;
            m_renderVertexData[1].TextureCoordinate.X = vLL.X;
            m_renderVertexData[1].TextureCoordinate.Y = vLL.Y;
            m_renderVertexData[2].TextureCoordinate.X = vUL.X;
            m_renderVertexData[2].TextureCoordinate.Y = vUL.Y;
            m_renderVertexData[3].TextureCoordinate.X = vLU.X;
            m_renderVertexData[3].TextureCoordinate.Y = vLU.Y;
            m_renderVertexData[4].TextureCoordinate.X = vUL.X;
            m_renderVertexData[4].TextureCoordinate.Y = vUL.Y;
            m_renderVertexData[5].TextureCoordinate.X = vUU.X;
            m_renderVertexData[5].TextureCoordinate.Y = vUU.Y;
        }


        protected void ClearAnimationSpriteCoords()
        {
            m_pAnimCoordsDictionary.Clear();
        }


        // Setup min and max render values
        // This is used for calculating whether this element is inside of another
        // Bounding box fast, rather than restoring this process once per frame
        protected void SetupRenderMinMax()
        {
            // Initialize first value with an offset
            Vector2 vV0 = m_worldVertices[0] + m_vOffset;

            // Initiailize to first value
            m_fRenderMinX = vV0.X;
            m_fRenderMaxX = vV0.X;
            m_fRenderMinY = vV0.Y;
            m_fRenderMaxY = vV0.Y;

            // Use the world vertices for the real coordinates this element is on
            for (int iV = 1; iV < itrUIObjectImage.UI_IMAGE_VERTEX_COUNT; ++iV)
            {
                // Get the vertex coordinate with an offset
                vV0 = m_worldVertices[iV] + m_vOffset;

                // Scan Min-Max value for X Axis
                if (vV0.X < m_fRenderMinX)
                {
                    m_fRenderMinX = vV0.X;
                }
                else if (vV0.X > m_fRenderMaxX)
                {
                    m_fRenderMaxX = vV0.X;
                }

                // Scan Min-Max values for Y Axis
                if (vV0.Y < m_fRenderMinY)
                {
                    m_fRenderMinY = vV0.Y;
                }
                else if (vV0.Y > m_fRenderMaxY)
                {
                    m_fRenderMaxY = vV0.Y;
                }
            }
        }

        #endregion

        #region Public, but Only for escView Methods

        /////////////////////////////////////////////////////////////////////////////
        // Public Methods
        /////////////////////////////////////////////////////////////////////////////
        public void getLoadedSpriteInfo(out byte iSpriteSet, out byte iSpriteId, out bool bAnimated)
        {
            iSpriteSet = m_iLoadedSpriteSet;
            iSpriteId = m_iLoadedSpriteId;
            bAnimated = m_bLoadedAnimated;
        }
        #endregion

        #region Save / Load Support
        /////////////////////////////////////////////////////////////////////////////
        // Save / Load Support
        /////////////////////////////////////////////////////////////////////////////
        public override void SaveSize(ref uint iSize)
        {
            // Hidden
            ++iSize;

            // Alpha
            iSize += sizeof(float);

            // Opaque
            iSize += sizeof(float);

        }

        public override void Save(FileIO pFile)
        {
            // Save Hidden
            pFile.writeBool(m_bHidden);

            // Save Alpha
            pFile.writeFloat(m_fAlpha);

            // Save Opaque
            pFile.writeFloat(m_fOpaque);
        }

        public override void Load(FileIO pFile)
        {
            // Load reads in the same order Save writes: hidden, alpha, opaque. Using the setters
            // also refreshes the title and the vertex colours.
            setHidden(pFile.readBool());
            setAlpha(pFile.readFloat());
            setOpaque(pFile.readFloat());
        }
        #endregion
    }
}
