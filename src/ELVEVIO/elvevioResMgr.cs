using System;
using System.Collections.Generic;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Escape.Tests")]

namespace ELVEVIO
{
    /// <summary>
    /// Reads entries from the archives under Content/. An archive is read whole on first use and
    /// kept with its table of contents: the IGL header (type ELVEVIO_FILE_ARCHIVE, version 1),
    /// u32 count, count x { u32 hash; u32 offset; u32 size }, then the entries' bytes.
    /// </summary>
    public class elvevioResMgr
    {
        private const byte ELVEVIO_ARCHIVE_VERSION = 1;
        private const UInt32 ELVEVIO_HEADER_SIZE = 5;

        private class elvevioArchive
        {
            public byte[] m_pBuffer;
            public Dictionary<UInt32, KeyValuePair<UInt32, UInt32>> m_pEntries;
        }

        private static elvevioResMgr m_pInstance;

        private Dictionary<String, elvevioArchive> m_pArchives = new Dictionary<String, elvevioArchive>();

        public static elvevioResMgr getResMgrPtr()
        {
            if (m_pInstance == null)
            {
                m_pInstance = new elvevioResMgr();
            }

            return m_pInstance;
        }

        /// <summary>
        /// Returns a copy of the entry's bytes, or null when the archive or the entry is missing.
        /// </summary>
        public byte[] readFile(UInt32 iHashValue, String pszArchivename)
        {
            elvevioArchive pArchive;

            if (!m_pArchives.TryGetValue(pszArchivename, out pArchive))
            {
                pArchive = loadArchive(pszArchivename);
                if (pArchive == null)
                {
                    return null;
                }
                m_pArchives[pszArchivename] = pArchive;
            }

            KeyValuePair<UInt32, UInt32> entry;
            if (!pArchive.m_pEntries.TryGetValue(iHashValue, out entry))
            {
                return null;
            }

            byte[] pBuffer = new byte[entry.Value];
            Array.Copy(pArchive.m_pBuffer, (int)entry.Key, pBuffer, 0, (int)entry.Value);

            return pBuffer;
        }

        private static elvevioArchive loadArchive(String pszArchivename)
        {
            elvevioInputStream pStream = elvevioInputStream.createInstance(pszArchivename, elvevioFileStream.eDir.DIR_CONTENT);

            if (pStream == null)
            {
                return null;
            }

            byte[] pHeader = new byte[ELVEVIO_HEADER_SIZE];
            for (int i = 0; i < pHeader.Length; ++i)
            {
                pHeader[i] = pStream.readByte();
            }

            if (!elvevio.isValidElvevioFile(pHeader, elvevio.elvevioFileType.ELVEVIO_FILE_ARCHIVE, ELVEVIO_ARCHIVE_VERSION))
            {
                return null;
            }

            elvevioArchive pArchive = new elvevioArchive();
            pArchive.m_pEntries = new Dictionary<UInt32, KeyValuePair<UInt32, UInt32>>();

            UInt32 iCount = pStream.readInt();
            for (UInt32 i = 0; i < iCount; ++i)
            {
                UInt32 iHash = pStream.readInt();
                UInt32 iOffset = pStream.readInt();
                UInt32 iSize = pStream.readInt();
                pArchive.m_pEntries[iHash] = new KeyValuePair<UInt32, UInt32>(iOffset, iSize);
            }

            pArchive.m_pBuffer = pStream.transferBuffer();

            return pArchive;
        }
    }
}
