using System;

namespace ELVEVIO
{
    /// <summary>
    /// Turns a resource name (case-sensitive, with its extension) into the id the archive stores.
    /// </summary>
    public class elvevioHash
    {
        public static UInt32 hashValue(String pszName)
        {
            UInt32 iHash = 0;

            for (int i = 0; i < pszName.Length; ++i)
            {
                iHash = iHash ^ (iHash << 6) ^ pszName[i];
            }

            return iHash;
        }
    }
}
