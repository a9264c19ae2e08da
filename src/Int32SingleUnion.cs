/*
 * Gives the raw IEEE 754 bit pattern of a float as a uint, and the reverse, by placing both fields
 * on the same four bytes.
 */
#region Using Statements

using System.Runtime.InteropServices;
#endregion
#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
#endregion

namespace Escape
{
    /**
    * Union for reinterpreting the bits of a float as an unsigned int
    */

    [StructLayout(LayoutKind.Explicit)]
    internal  struct Int32SingleUnion
    {
        [FieldOffset(0)]
        private uint i;
        [FieldOffset(0)]
        private float f;

        internal Int32SingleUnion(uint i)
        {
            // A struct constructor must assign every field, so the other field is set first and
            // then overwritten through the shared bytes by the given value. For example, 1.0f
            // reads back through AsUint32 as 0x3F800000.
            this.f = 0.0f;
            this.i = i;
        }

        internal Int32SingleUnion(float f)
        {
            this.i = 0;
            this.f = f;
        }

        internal uint AsUint32
        {
            get
            {
                return this.i;
            }
        }

        internal float AsSingle
        {
            get
            {
                return this.f;
            }
        }
    }
}
