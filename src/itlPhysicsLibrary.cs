/*
 * Holds the list of animation controllers read from a binary resource. Both factories read a
 * 16-bit field, a 16-bit controller count and then that many controller records, each parsed in
 * order by itlAnimationController.createInstance from the same FileIO. One factory reads from a
 * FileIO the caller supplies and skips the first field. The other opens the data by hash from an
 * archive, keeps the first field as m_iLevelCount and closes its FileIO afterwards.
 */
using System;
using System.Collections.Generic;

namespace Escape
{
    public class itlPhysicsLibrary
    {
        List<itlAnimationController> m_pListofAnimationControllers;
        short m_iLevelCount;
        public List<itlAnimationController> ListOfAnimationControllers { get { return m_pListofAnimationControllers; } }

        private itlPhysicsLibrary()
        {

        }
        /// <summary>
        /// The finalizer hands each controller, then the list, to itlUtil.SAFE_DELETE.
        /// </summary>
        ~itlPhysicsLibrary()
        {
            for (int i = 0; i < m_pListofAnimationControllers.Count; ++i)
            {
                itlUtil.SAFE_DELETE(m_pListofAnimationControllers[i]);
            }
            itlUtil.SAFE_DELETE(m_pListofAnimationControllers);
        }

        public static itlPhysicsLibrary createInstance(FileIO pFile, int levelToLoad)
        {
            itlPhysicsLibrary pLib = new itlPhysicsLibrary();
            
            if (pLib == null)
            {
                return null;
            }

            // Skips the field the archive overload stores in m_iLevelCount; pFile is not closed
            // here, so the caller keeps it.
            pFile.skip(2);
            ushort iNumAnimElements = pFile.readShort();
            
            pLib.m_pListofAnimationControllers = new System.Collections.Generic.List<itlAnimationController>();
            for (ushort i = 0; i < iNumAnimElements; ++i)
            {
                pLib.m_pListofAnimationControllers.Add(itlAnimationController.createInstance(pFile));
            }

            return pLib;
        }
        public static itlPhysicsLibrary createInstance(UInt32 iFileHash, string pszArchiveFilename)
        {
            itlPhysicsLibrary pLib = new itlPhysicsLibrary();
            
            if (pLib == null)
            {
                return null;
            }

            ELVEVIO.elvevioInputStream pIS =  ELVEVIO.elvevioInputStream.createInstance(iFileHash, pszArchiveFilename);
            UInt32 iSize = (UInt32)pIS.size();
            byte[] pBuffer = pIS.transferBuffer();

            // The archive's whole content is wrapped in a FileIO of its size and read from the
            // start.
            FileIO pFile = FileIO.createInstance(iSize, pBuffer);

            pLib.m_iLevelCount = (short)pFile.readShort();
            ushort iNumAnimElements = pFile.readShort();

            pLib.m_pListofAnimationControllers = new List<itlAnimationController>(iNumAnimElements);
            for (ushort i = 0; i < iNumAnimElements; ++i)
            {
                pLib.m_pListofAnimationControllers.Add(itlAnimationController.createInstance(pFile));
            }

            FileIO.close(pFile);

            return pLib;
        }
    }
}
