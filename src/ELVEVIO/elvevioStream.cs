/*
 * Gives big-endian binary reads over game data from two sources: elvevioInputStream holds a whole
 * file in a byte array, and elvevioFileStream reads straight from a title-container stream. The
 * in-memory stream is filled either from the resource manager by hash and archive name, or by
 * opening an elvevioFileStream, copying it with readBuffer and closing it, so later reads never
 * touch the file. Both share the offset and byte-size fields of elvevioStream and are made only
 * through static createInstance methods, which return null on failure.
 */
using System;
using System.Linq;

namespace ELVEVIO
{
    /// <summary>
    /// Base for both stream kinds; the in-memory stream uses m_iOffset as its read position, and
    /// both set m_iByteSize once at creation.
    /// </summary>
    public abstract class elvevioStream
    {
        // members
        protected UInt32 m_iOffset;
        protected UInt32 m_iByteSize;

        // public methods
        public abstract void skip(UInt32 n);
        public abstract void reset();
        public abstract void seek(UInt32 n);
        public abstract int pos();
        public abstract void close();
        /// <summary>
        /// The unsigned size is cast to int, so a size above int.MaxValue comes back negative.
        /// </summary>
        public int size() { return (int)m_iByteSize; }

        // constructors
        protected elvevioStream()
        {
            m_iOffset = 0;
            m_iByteSize = 0;
        }
    }

    /// <summary>
    /// In-memory reader: every read indexes m_pBuffer at m_iOffset and advances it with no bounds
    /// check, so reading past the end throws IndexOutOfRangeException.
    /// </summary>
    public class elvevioInputStream : elvevioStream
    {
        // members
        private byte[] m_pBuffer;

        // static methods
        public static elvevioInputStream createInstance(UInt32 iHashValue, String pszArchivename)
        {
            elvevioInputStream pInputFile = new elvevioInputStream();
            // The resource manager supplies the bytes for the hash within the named archive; a
            // null result makes this method return null.
            pInputFile.m_pBuffer = elvevioResMgr.getResMgrPtr().readFile(iHashValue, pszArchivename);

            if (pInputFile.m_pBuffer != null)
            {
                pInputFile.m_iByteSize = (UInt32)pInputFile.m_pBuffer.Length;
            }
            else
            {
                pInputFile = null;
            }

            return pInputFile;
        }

        public static elvevioInputStream createInstance(String pszFilename, elvevioFileStream.eDir directory)
        {
            // A null or empty name returns null before any file is opened.
            if (pszFilename == null || pszFilename.Length == 0)
            {
                return null;
            }

            elvevioInputStream pInputFile = new elvevioInputStream();

            if (pInputFile == null)
            {
                return null;
            }

            pInputFile.m_iByteSize = 0;

            // Opens the file, reads all of it into memory and closes the file stream.
            elvevioFileStream pFile = elvevioFileStream.createInstance(pszFilename, elvevioFileStream.eAccessMode.MODE_READ, directory);

            // elvevioFileStream.createInstance returns null when the open throws or nothing was
            // opened, and that null is passed on.
            if (pFile == null)
            {
                pInputFile = null;
                return null;
            }

            // The buffer is sized from the stream's Length, e.g. a 1200-byte file gives a
            // 1200-byte array and m_iByteSize of 1200.
            pInputFile.m_iByteSize = (UInt32)pFile.size();
            pInputFile.m_pBuffer = new byte[pInputFile.m_iByteSize];

            if (pInputFile.m_pBuffer == null)
            {
                return null;
            }

            // The buffer size comes from the stream length.
            pFile.readBuffer(pInputFile.m_pBuffer, pInputFile.m_iByteSize);
            // Closing disposes the title stream, so this object then depends only on its buffer;
            // if the stream ended early, the unfilled tail of the buffer stays zero.
            pFile.close();

            return pInputFile;
        }

        // public methods
        public byte[] transferBuffer()
        {
            // Ownership of the bytes passes to the caller: the field is cleared, so any later read
            // on this stream throws NullReferenceException.
            byte[] pBuffer = m_pBuffer;

            m_pBuffer = null;
            m_iOffset = 0;

            return pBuffer;
        }

        public byte readByte()
        {
            return m_pBuffer[m_iOffset++];
        }

        public UInt16 readShort()
        {
            UInt16 iValue = 0;
            // Big-endian: the first byte is the high byte, so bytes 0x12 0x34 give 0x1234.
            iValue |= (UInt16)(m_pBuffer[m_iOffset++] << 8);
            iValue |= m_pBuffer[m_iOffset++];

            return iValue;
        }

        public UInt32 readInt()
        {
            UInt32 iValue = 0;
            // Four bytes, most significant first: 0x01 0x02 0x03 0x04 give 0x01020304.
            iValue |= (UInt32)m_pBuffer[m_iOffset++] << 24;
            iValue |= (UInt32)m_pBuffer[m_iOffset++] << 16;
            iValue |= (UInt32)m_pBuffer[m_iOffset++] << 8;
            iValue |= m_pBuffer[m_iOffset++];

            return iValue;
        }

        public bool readBool()
        {
            byte b = m_pBuffer[m_iOffset++];
            // Any nonzero byte counts as true, not only 1.
            return (b == 0) ? false : true;
        }

        // overrides from elvevioStream
        public override void skip(UInt32 n)
        {
            // Neither skip nor seek checks against m_iByteSize; an offset past the end only fails
            // on the next read.
            m_iOffset += n;
        }

        public override void reset()
        {
            m_iOffset = 0;
        }

        public override void seek(UInt32 n)
        {
            m_iOffset = n;
        }

        public override int pos()
        {
            return (int)m_iOffset;
        }

        public override void close()
        {
            m_iOffset = 0;
            // Drops the buffer reference, so reads after close throw NullReferenceException.
            m_pBuffer = null;
        }

        // constructors
        private elvevioInputStream()
        { }
    }

    /// <summary>
    /// Reads directly from a title-container stream; it has no buffer of its own, and its position
    /// is the stream's Position.
    /// </summary>
    public class elvevioFileStream : elvevioStream
    {
        // constants/ enumerations
        public enum eAccessMode
        {
            MODE_READ = 0,
            MODE_WRITE
        };

        public enum eDir
        {
            DIR_CONTENT = 0,
            DIR_APP
        };

        private const int IGLFILESTREAM_RECOMMENDED_BUFSIZE = 512;

        // members

        protected System.IO.Stream m_pArchiveFile;

        /// <summary>
        /// Only MODE_READ opens anything; MODE_WRITE leaves the stream null and so always yields
        /// null.
        /// </summary>
        public static elvevioFileStream createInstance(String pszFilename, eAccessMode eMode, eDir directory)
        {
            elvevioFileStream pBufferedFile = new elvevioFileStream();

            switch (eMode)
            {
                case eAccessMode.MODE_READ:
                    try
                    {
                        if (directory == eDir.DIR_APP)
                        {
                            pBufferedFile.m_pArchiveFile = Microsoft.Xna.Framework.TitleContainer.OpenStream(pszFilename);
                        }
                        else if (directory == eDir.DIR_CONTENT)
                        {
                            pBufferedFile.m_pArchiveFile = Microsoft.Xna.Framework.TitleContainer.OpenStream("Content\\" + pszFilename);
                        }
                    }
                    catch
                    {
                    }
                    break;
                case eAccessMode.MODE_WRITE:
                    break;
            }

            // Any exception from OpenStream was discarded above, so a null field is the only sign
            // of failure.
            if (pBufferedFile.m_pArchiveFile == null)
            {
                return null;
            }

            pBufferedFile.m_iByteSize = (UInt32)pBufferedFile.m_pArchiveFile.Length;

            return pBufferedFile;
        }

        /// <summary>
        /// Same as the three-argument overload but opens the name exactly as given, with no Content
        /// prefix.
        /// </summary>
        public static elvevioFileStream createInstance(String pszFilename, eAccessMode eMode)
        {
            elvevioFileStream pBufferedFile = new elvevioFileStream();

            switch (eMode)
            {
                case eAccessMode.MODE_READ:
                    try
                    {
                        pBufferedFile.m_pArchiveFile = Microsoft.Xna.Framework.TitleContainer.OpenStream(pszFilename);
                    }
                    catch
                    {
                    }
                    break;
                case eAccessMode.MODE_WRITE:
                    break;
            }

            if (pBufferedFile.m_pArchiveFile == null)
            {
                return null;
            }

            pBufferedFile.m_iByteSize = (UInt32)pBufferedFile.m_pArchiveFile.Length;

            return pBufferedFile;
        }

        // elvevioFileStream members
        public override void skip(UInt32 n)
        {
            // skip moves relative to the current position and seek from the start; both need a
            // stream that supports Seek, or Stream.Seek throws NotSupportedException.
            m_pArchiveFile.Seek(n, System.IO.SeekOrigin.Current);
        }

        public override void reset()
        {
            m_pArchiveFile.Seek(0, System.IO.SeekOrigin.Begin);
        }

        public override void seek(UInt32 n)
        {
            m_pArchiveFile.Seek(n, System.IO.SeekOrigin.Begin);
        }

        public override int pos()
        {
            return (int)m_pArchiveFile.Position;
        }

        public override void close()
        {
            // The null check lets close run more than once without effect, as when the finalizer
            // follows an explicit close.
            if (m_pArchiveFile != null)
            {
                m_pArchiveFile.Dispose();
                m_pArchiveFile = null;
            }
        }

        // elvevioFileStream stuffs
        public byte readByte()
        {
            // At end of stream ReadByte returns -1, which this cast turns into 0xFF.
            return (byte) m_pArchiveFile.ReadByte();
        }

        public UInt16 readShort()
        {
            UInt16 iValue = 0;
            // Same big-endian order as elvevioInputStream, so both readers decode a file the same
            // way.
            iValue |= (UInt16)(readByte() << 8);
            iValue |= readByte();

            return iValue;
        }

        public UInt32 readInt()
        {
            UInt32 iValue = 0;
            iValue |= (UInt32)readByte() << 24;
            iValue |= (UInt32)readByte() << 16;
            iValue |= (UInt32)readByte() << 8;
            iValue |= readByte();

            return iValue;
        }

        public void readBuffer(byte[] pDstBuf, UInt32 iByteSize)
        {
            // A null buffer or zero size reads nothing.
            if (pDstBuf == null || iByteSize == 0)
            {
                return;
            }

            // Stream.Read may return fewer bytes than asked, so it is called until the buffer is
            // full or the stream ends.
            int iRead = 0, n;
            // E.g. asking for 1000 bytes when Read returns 512 then 488 takes two passes; a 0
            // return ends the loop with the rest unfilled.
            while (iRead < (int)iByteSize && (n = m_pArchiveFile.Read(pDstBuf, iRead, (int)iByteSize - iRead)) > 0)
            {
                iRead += n;
            }
        }

        // destructor
        ~elvevioFileStream()
        {
            // Disposes the stream if the object is collected without close having been called.
            close();
        }

        // constructors
        private elvevioFileStream()
        { }
    }
}
