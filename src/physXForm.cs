/*
 * A rigid 2D transform that pairs a translation with a rotation matrix. MathUtils.physMul applies
 * it to a point, and physMulT maps the point back.
 */
using System;
using Microsoft.Xna.Framework;

namespace Escape
{
    public struct physXForm
    {
        public Vector2 Position;
        public physMat22 R;

        public physXForm(Vector2 position, ref physMat22 r)
        {
            Position = position;
            R = r;
        }

        public void SetIdentity()
        {
            Position = Vector2.Zero;
            R.SetIdentity();
        }

        public void Set(Vector2 p, float angle)
        {
            Position = p;
            R.Set(angle);
        }

        public float GetAngle()
        {
            // Gives the same value as R.GetAngle.
            return (float)Math.Atan2(R.col1.Y, R.col1.X);
        }
    }
}
