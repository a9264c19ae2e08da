/*
 * Identifies typed binary resource files. The enum gives each resource kind a one-byte code, and
 * the header check accepts data only when it starts with a fixed three-byte signature, then the
 * expected type code, then the version byte.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input.Touch;

namespace ELVEVIO
{
    class elvevio
    {
      #region File structure
      public enum elvevioFileType : int
      {
        ELVEVIO_FILE_ARCHIVE = (0x1),
        ELVEVIO_FILE_FONT = (0x2),
        ELVEVIO_FILE_LOC = (0x3),
        ELVEVIO_FILE_MENU = (0x4),
        ELVEVIO_FILE_SG = (0x5),
        ELVEVIO_PALETTE = (0x6),
        ELVEVIO_RAW_IMG0 = (0x7),
        ELVEVIO_RAW_IMG1 = (0x8),
        ELVEVIO_SPRITE = (0x9),
        ELVEVIO_ANIM = (0xa),
        ELVEVIO_FILE_LNG = (0xb),
        ELVEVIO_ANIM_SEQ = (0xc),
        ELVEVIO_LAYOUT = (0xd)
      };

      /// <summary>
      /// Compares bytes 0 to 4 in order and returns false at the first mismatch, so true means all
      /// five matched. Data shorter than five bytes throws an index exception instead of returning
      /// false.
      /// </summary>
      public static bool isValidElvevioFile(byte[] data, elvevioFileType type, byte version)
      {
        if (73 != data[0])
          return false;
        if (71 != data[1])
          return false;
        if (76 != data[2])
          return false;
        if (data[3] != (byte)type)
          return false;
        if (data[4] != version)
          return false;
        return true;
      }
      #endregion
    }
}
