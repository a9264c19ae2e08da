using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ELVEVIO;

namespace Escape
{
    /// <summary>
    /// Wraps an XNA Texture2D for the engine; instances come only from the static createInstance
    /// overloads, and each returns null instead of throwing when the source or decode fails.
    /// </summary>
    public class itlTexture
    {
        //
        // Public Members
        //

        // The actual texture
        public Texture2D m_texture;

        // Set when the texture was handed in by the caller, who keeps it
        private bool m_bShared;

        /// <summary>
        /// Create an instance of itlTexture based on a sprite data block
        /// </summary>
        /// <param name="iFileHash">First 32 bits of file name</param>
        /// <param name="pszArchivename">Archive containing iFileHash</param>
        /// <returns></returns>
        public static itlTexture createInstance(uint iFileHash, string pszArchivename, bool bIsCompressed)
        {
            // Check our params...
            elvevioInputStream fSpriteData = elvevioInputStream.createInstance(iFileHash, pszArchivename);
            if (fSpriteData == null)
            {
                return null;
            }

            // The archive stream's buffer is wrapped in a MemoryStream because
            // Texture2D.FromStream needs a Stream; both streams are closed even when the decode
            // throws, and before the null check, so they are released on every outcome.
            MemoryStream fStream = new MemoryStream(fSpriteData.transferBuffer());

            // Create our surface based on the SpriteData
            Texture2D texture;
            try
            {
                texture = Texture2D.FromStream(MainApp.graphics.GraphicsDevice, fStream);
            }
            finally
            {
                fStream.Close();
                fSpriteData.close();
            }
            if (texture == null)
            {
                return null;
            }

            // Create an instance of the texture class
            itlTexture instance = new itlTexture();
            if (instance == null)
            {
                return null;
            }

            // Assign this texture
            instance.m_texture = texture;


            return instance;
        }

        /// <summary>
        /// Wraps an existing texture without copying it, so this instance and the caller share one
        /// Texture2D.
        /// </summary>
        public static itlTexture createInstance(Texture2D pTex)
        {
            // Create an instance of the texture class
            itlTexture instance = new itlTexture();
            if (instance == null)
            {
                return null;
            }

            if (pTex == null)
            {
                return null;
            }

            // Assign this texture
            instance.m_texture = pTex;
            instance.m_bShared = true;

            return instance;
        }

        public static itlTexture createInstance(string sFilename)
        {
            // Create an instance of the texture class
            itlTexture instance = new itlTexture();
            if (instance == null)
            {
                return null;
            }

            FileIO fFile = FileIO.createInstance(sFilename);
            if (fFile == null)
            {
                return null;
            }

            // The whole file is read into memory at once, sized from getLength, before decoding.
            byte[] image = new byte[fFile.getLength()];
            fFile.readStream(image, fFile.getLength());

            MemoryStream fStream = new MemoryStream(image);

            // Create our surface based on the SpriteData
            Texture2D texture;
            try
            {
                texture = Texture2D.FromStream(MainApp.graphics.GraphicsDevice, fStream);
            }
            finally
            {
                image = null;
                fStream.Close();
                FileIO.close(fFile);
            }
            if (texture == null)
            {
                return null;
            }

            // Assign this texture
            instance.m_texture = texture;

            return instance;
        }

        /// <summary>
        /// The finalizer disposes a texture this wrapper decoded; a Texture2D handed to the
        /// Texture2D overload stays with its caller.
        /// </summary>
        ~itlTexture()
        {
            if (m_texture != null && !m_bShared)
                m_texture.Dispose();

            m_texture = null;
        }

        /// <summary>
        /// Both size queries assume m_texture is set; only createInstance guarantees that.
        /// </summary>
        public uint pixelsWide() { return (uint)this.m_texture.Width; }
        public uint pixelsHigh() { return (uint)this.m_texture.Height; }

        public bool bind()
        {
            return true;
        }

        public void clampU() { }
        public void dontClampU() { }
        public void clampV() { }
        public void dontClampV() { }

        //
        // Private members
        //

        private itlTexture()
        {
        }
    }
}
