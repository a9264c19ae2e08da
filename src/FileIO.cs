using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text;

namespace Escape
{
    /// <summary>
    /// Big-endian reader and writer over a byte buffer (as elvevioInputStream reads). The buffer
    /// comes from the caller, from a save file in isolated storage, or is made empty for writing;
    /// a save file opened for writing is stored by close. Floats are kept as their 32 bits.
    /// </summary>
    public class FileIO
    {
        // constants/ enumerations
        public enum eFileLocation
        {
            FILE_LOCAL_SETTINGS = 1
        };

        // members
        private byte[] m_pBuffer;
        private UInt32 m_iOffset;
        private UInt32 m_iLength;
        private String m_pszSaveName;

        // static methods
        /// <summary>
        /// Reads the first iSize bytes of pBuffer.
        /// </summary>
        public static FileIO createInstance(UInt32 iSize, byte[] pBuffer)
        {
            FileIO pFile = new FileIO();
            pFile.m_pBuffer = pBuffer;
            pFile.m_iLength = iSize;

            return pFile;
        }

        /// <summary>
        /// Writes up to iSize bytes to memory; reset() rewinds to read them back.
        /// </summary>
        public static FileIO createInstance(UInt32 iSize)
        {
            return createInstance(iSize, new byte[iSize]);
        }

        /// <summary>
        /// Opens an existing save file for reading; null when there is none.
        /// </summary>
        public static FileIO createInstance(String pszName)
        {
            IsolatedStorageFile pStore = IsolatedStorageFile.GetUserStoreForApplication();
            if (!pStore.FileExists(pszName))
            {
                return null;
            }

            using (IsolatedStorageFileStream pStream = pStore.OpenFile(pszName, FileMode.Open, FileAccess.Read))
            {
                byte[] pBuffer = new byte[pStream.Length];
                pStream.ReadExactly(pBuffer, 0, pBuffer.Length);

                return createInstance((UInt32)pBuffer.Length, pBuffer);
            }
        }

        /// <summary>
        /// Starts a save file of up to iSize bytes; close(FileIO) stores what was written.
        /// </summary>
        public static FileIO createInstance(UInt32 iSize, String pszName)
        {
            FileIO pFile = createInstance(iSize);
            pFile.m_pszSaveName = pszName;

            return pFile;
        }

        public static void close(FileIO pFile)
        {
            if (pFile == null)
            {
                return;
            }

            if (pFile.m_pszSaveName != null)
            {
                IsolatedStorageFile pStore = IsolatedStorageFile.GetUserStoreForApplication();
                using (IsolatedStorageFileStream pStream = pStore.CreateFile(pFile.m_pszSaveName))
                {
                    pStream.Write(pFile.m_pBuffer, 0, (int)pFile.m_iOffset);
                }
                pFile.m_pszSaveName = null;
            }

            pFile.m_pBuffer = null;
            pFile.m_iOffset = 0;
        }

        // public methods
        public UInt32 getLength()
        {
            return m_iLength;
        }

        /// <summary>
        /// The bytes written so far.
        /// </summary>
        public byte[] getBuffer()
        {
            byte[] pBuffer = new byte[m_iOffset];
            Array.Copy(m_pBuffer, pBuffer, (int)m_iOffset);

            return pBuffer;
        }

        public void reset()
        {
            m_iOffset = 0;
        }

        public void skip(UInt32 n)
        {
            m_iOffset += n;
        }

        public byte readByte()
        {
            return m_pBuffer[m_iOffset++];
        }

        public bool readBool()
        {
            return readByte() != 0;
        }

        public UInt16 readShort()
        {
            UInt16 iValue = (UInt16)(m_pBuffer[m_iOffset++] << 8);
            iValue |= m_pBuffer[m_iOffset++];

            return iValue;
        }

        public UInt32 readInt()
        {
            UInt32 iValue = (UInt32)m_pBuffer[m_iOffset++] << 24;
            iValue |= (UInt32)m_pBuffer[m_iOffset++] << 16;
            iValue |= (UInt32)m_pBuffer[m_iOffset++] << 8;
            iValue |= m_pBuffer[m_iOffset++];

            return iValue;
        }

        public float readFloat()
        {
            return BitConverter.UInt32BitsToSingle(readInt());
        }

        /// <summary>
        /// A u8 length and the bytes, or with bLongLength (the text library) a u16 length and the
        /// UTF-8 bytes.
        /// </summary>
        public String readString(bool bLongLength)
        {
            int iLength = bLongLength ? readShort() : readByte();
            String pString = Encoding.UTF8.GetString(m_pBuffer, (int)m_iOffset, iLength);
            m_iOffset += (UInt32)iLength;

            return pString;
        }

        public void readStream(byte[] pDstBuf, UInt32 iByteSize)
        {
            Array.Copy(m_pBuffer, (int)m_iOffset, pDstBuf, 0, (int)iByteSize);
            m_iOffset += iByteSize;
        }

        public void writeByte(byte iValue)
        {
            m_pBuffer[m_iOffset++] = iValue;
        }

        public void writeBool(bool bValue)
        {
            writeByte(bValue ? (byte)1 : (byte)0);
        }

        public void writeShort(UInt16 iValue)
        {
            writeByte((byte)(iValue >> 8));
            writeByte((byte)iValue);
        }

        public void writeInt(UInt32 iValue)
        {
            writeByte((byte)(iValue >> 24));
            writeByte((byte)(iValue >> 16));
            writeByte((byte)(iValue >> 8));
            writeByte((byte)iValue);
        }

        public void writeFloat(float fValue)
        {
            writeInt(BitConverter.SingleToUInt32Bits(fValue));
        }

        /// <summary>
        /// A u8 length and the UTF-8 bytes, as readString(false) reads them.
        /// </summary>
        public void writeString(String pString)
        {
            byte[] pBytes = Encoding.UTF8.GetBytes(pString);
            writeByte((byte)pBytes.Length);
            for (int i = 0; i < pBytes.Length; ++i)
            {
                writeByte(pBytes[i]);
            }
        }

        // constructors
        private FileIO()
        { }
    }
}
