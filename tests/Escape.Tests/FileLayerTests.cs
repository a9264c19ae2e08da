using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using ELVEVIO;
using Escape;
using Xunit;

namespace Escape.Tests
{
    public class FileLayerTests
    {
        [Fact]
        public void HashReproducesEveryPakValue()
        {
            FieldInfo[] pFields = typeof(pak).GetFields();
            Assert.Equal(30, pFields.Length);
            foreach (FieldInfo pField in pFields)
            {
                // PAK_gamesprite_dat names "gamesprite.dat"
                string sName = pField.Name.Substring(4);
                int iDot = sName.LastIndexOf('_');
                sName = sName.Substring(0, iDot) + "." + sName.Substring(iDot + 1);
                Assert.Equal((uint)pField.GetValue(null), elvevioHash.hashValue(sName));
            }
        }

        [Fact]
        public void ReadFileFindsEntriesInAnArchiveUnderContent()
        {
            byte[] pEntryA = { 1, 2, 3 };
            byte[] pEntryB = { 9, 8, 7, 6, 5 };
            FileIO pFile = FileIO.createInstance(256);
            pFile.writeByte((byte)'I');
            pFile.writeByte((byte)'G');
            pFile.writeByte((byte)'L');
            pFile.writeByte(1);
            pFile.writeByte(1);
            pFile.writeInt(2);
            uint iData = 5 + 4 + 2 * 12;
            pFile.writeInt(pak.PAK_en_dat);
            pFile.writeInt(iData);
            pFile.writeInt((uint)pEntryA.Length);
            pFile.writeInt(pak.PAK_gameui_dat);
            pFile.writeInt(iData + (uint)pEntryA.Length);
            pFile.writeInt((uint)pEntryB.Length);
            foreach (byte b in pEntryA) pFile.writeByte(b);
            foreach (byte b in pEntryB) pFile.writeByte(b);

            string sDir = Path.Combine(AppContext.BaseDirectory, "Content");
            Directory.CreateDirectory(sDir);
            File.WriteAllBytes(Path.Combine(sDir, "filelayer_test"), pFile.getBuffer());

            elvevioResMgr pMgr = elvevioResMgr.getResMgrPtr();
            Assert.Equal(pEntryB, pMgr.readFile(pak.PAK_gameui_dat, "filelayer_test"));
            Assert.Equal(pEntryA, pMgr.readFile(pak.PAK_en_dat, "filelayer_test"));
            Assert.Null(pMgr.readFile(pak.PAK_font_flb, "filelayer_test"));
            Assert.Null(pMgr.readFile(pak.PAK_en_dat, "filelayer_missing"));
        }

        [Fact]
        public void WritesReadBackBigEndian()
        {
            FileIO pFile = FileIO.createInstance(64);
            pFile.writeByte(0xAB);
            pFile.writeBool(true);
            pFile.writeShort(0x1234);
            pFile.writeInt(0x01020304);
            pFile.writeFloat(-2.5f);
            pFile.writeString("héllo");
            byte[] pBuffer = pFile.getBuffer();
            Assert.Equal(new byte[] { 0xAB, 1, 0x12, 0x34, 1, 2, 3, 4, 0xC0, 0x20, 0, 0, 6 }, pBuffer[0..13]);

            FileIO pRead = FileIO.createInstance((uint)pBuffer.Length, pBuffer);
            Assert.Equal((uint)pBuffer.Length, pRead.getLength());
            Assert.Equal(0xAB, pRead.readByte());
            Assert.True(pRead.readBool());
            Assert.Equal(0x1234, pRead.readShort());
            Assert.Equal(0x01020304u, pRead.readInt());
            Assert.Equal(-2.5f, pRead.readFloat());
            Assert.Equal("héllo", pRead.readString(false));

            // the same bytes through the archive reader, from a Content file
            string sPath = Path.Combine(AppContext.BaseDirectory, "Content", "filelayer_stream");
            Directory.CreateDirectory(Path.GetDirectoryName(sPath));
            File.WriteAllBytes(sPath, pBuffer);
            elvevioInputStream pStream = elvevioInputStream.createInstance("filelayer_stream", elvevioFileStream.eDir.DIR_CONTENT);
            pStream.skip(2);
            Assert.Equal(0x1234, pStream.readShort());
            Assert.Equal(0x01020304u, pStream.readInt());

            // the text library's strings: u16 length + UTF-8
            FileIO pText = FileIO.createInstance(16);
            byte[] pUtf8 = System.Text.Encoding.UTF8.GetBytes("ÅÉ");
            pText.writeShort((ushort)pUtf8.Length);
            foreach (byte b in pUtf8) pText.writeByte(b);
            pText.reset();
            Assert.Equal("ÅÉ", pText.readString(true));

            pRead.reset();
            pRead.skip(4);
            byte[] pDst = new byte[4];
            pRead.readStream(pDst, 4);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, pDst);
        }

        [Fact]
        public void SaveFilesRoundTripThroughIsolatedStorage()
        {
            string sName = "filelayer_test_save.dat";
            IsolatedStorageFile pStore = IsolatedStorageFile.GetUserStoreForApplication();
            if (pStore.FileExists(sName)) pStore.DeleteFile(sName);
            Assert.Null(FileIO.createInstance(sName));

            FileIO pFile = FileIO.createInstance(32, sName);
            pFile.writeShort(2);
            pFile.writeInt(77);
            pFile.writeBool(true);
            FileIO.close(pFile);

            FileIO pRead = FileIO.createInstance(sName);
            Assert.Equal(7u, pRead.getLength());
            Assert.Equal(2, pRead.readShort());
            Assert.Equal(77u, pRead.readInt());
            Assert.True(pRead.readBool());
            FileIO.close(pRead);

            FileIO pMarker = FileIO.createInstance((uint)FileIO.eFileLocation.FILE_LOCAL_SETTINGS, sName);
            pMarker.writeByte(0);
            FileIO.close(pMarker);
            Assert.Equal(1u, FileIO.createInstance(sName).getLength());
            pStore.DeleteFile(sName);
        }
    }
}
