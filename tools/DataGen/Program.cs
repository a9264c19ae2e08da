using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ELVEVIO;
using Escape;

namespace DataGen
{
    /// <summary>
    /// Writes the game's data: dotnet run --project tools/DataGen -- &lt;repoRoot&gt;.
    /// Content/windowsphone is the archive of the 30 names of pak.cs; the rest are plain files.
    /// </summary>
    static class Program
    {
        // 'I' 'G' 'L', ELVEVIO_FILE_ARCHIVE, version 1 (elvevio.isValidElvevioFile).
        const byte ARCHIVE_TYPE = 1;
        const byte ARCHIVE_VERSION = 1;

        static int Main(string[] args)
        {
            string szRoot = args.Length > 0 ? args[0] : ".";
            string szContent = Path.Combine(szRoot, "Content");
            Directory.CreateDirectory(szContent);

            Dictionary<string, byte[]> pEntries = new Dictionary<string, byte[]>();
            Layouts.AddTo(pEntries);
            Art.AddTo(pEntries);
            Fonts.AddTo(pEntries);
            Misc.AddTo(pEntries, szRoot);

            if (!checkNames(pEntries))
                return 1;

            File.WriteAllBytes(Path.Combine(szContent, "windowsphone"), makeArchive(pEntries));
            Console.WriteLine("wrote " + Path.Combine(szContent, "windowsphone") + " (" + pEntries.Count + " entries)");
            return 0;
        }

        /// <summary>
        /// The archive must hold exactly the names whose hashes pak.cs lists.
        /// </summary>
        static bool checkNames(Dictionary<string, byte[]> pEntries)
        {
            HashSet<uint> pExpected = new HashSet<uint>(typeof(pak).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Select(f => (uint)f.GetValue(null)));
            bool bOk = true;
            HashSet<uint> pFound = new HashSet<uint>();
            foreach (string szName in pEntries.Keys)
            {
                uint iHash = elvevioHash.hashValue(szName);
                if (!pExpected.Contains(iHash))
                {
                    Console.Error.WriteLine("not in pak.cs: " + szName + " (" + iHash + ")");
                    bOk = false;
                }
                pFound.Add(iHash);
            }
            foreach (FieldInfo f in typeof(pak).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (!pFound.Contains((uint)f.GetValue(null)))
                {
                    Console.Error.WriteLine("missing: " + f.Name);
                    bOk = false;
                }
            }
            return bOk;
        }

        /// <summary>
        /// 'I' 'G' 'L', type, version, u32 count, count x { u32 hash; u32 offset; u32 size }, then
        /// the entries whole, in name order. Offsets count from the start of the file.
        /// </summary>
        static byte[] makeArchive(Dictionary<string, byte[]> pEntries)
        {
            List<string> pNames = pEntries.Keys.OrderBy(s => s, StringComparer.Ordinal).ToList();
            uint iOffset = (uint)(5 + 4 + pNames.Count * 12);
            uint iTotal = iOffset + (uint)pEntries.Values.Sum(b => b.Length);

            FileIO pFile = FileIO.createInstance(iTotal);
            pFile.writeByte((byte)'I');
            pFile.writeByte((byte)'G');
            pFile.writeByte((byte)'L');
            pFile.writeByte(ARCHIVE_TYPE);
            pFile.writeByte(ARCHIVE_VERSION);
            pFile.writeInt((uint)pNames.Count);
            foreach (string szName in pNames)
            {
                pFile.writeInt(elvevioHash.hashValue(szName));
                pFile.writeInt(iOffset);
                pFile.writeInt((uint)pEntries[szName].Length);
                iOffset += (uint)pEntries[szName].Length;
            }
            foreach (string szName in pNames)
            {
                foreach (byte b in pEntries[szName])
                    pFile.writeByte(b);
            }
            return pFile.getBuffer();
        }
    }
}
