/*
 * Static 2D math helpers for the physics code: an axis-aligned box overlap test, dot and cross
 * products, and multiplication by a 2x2 matrix or a rigid transform, each with a transposed form.
 * There is also a generic swap and checks for finite values. physMulT on a transform undoes
 * physMul by subtracting the translation and then applying the transposed matrix, which is the
 * inverse whenever R is a pure rotation.
 */
using System;
using Microsoft.Xna.Framework;

namespace Escape
{
    public static class MathUtils
    {
        public static bool physTestOverlap(ref physAABB a, ref physAABB b)
        {
            Vector2 d1, d2;
            // d1 is the gap from a's upper corner to b's lower corner, and d2 the reverse. A
            // positive component on either axis means the boxes are separated, so touching edges
            // with a gap of exactly 0 count as overlap.
            d1 = b.lowerBound - a.upperBound;
            d2 = a.lowerBound - b.upperBound;

            if (d1.X > 0.0f || d1.Y > 0.0f)
            {
                return false;
            }

            if (d2.X > 0.0f || d2.Y > 0.0f)
            {
                return false;
            }

            return true;
        }

        public static float physDot(ref Vector2 a, ref Vector2 b)
        {
            return a.X * b.X + a.Y * b.Y;
        }

        public static float Cross(Vector2 a, Vector2 b)
        {
            return a.X * b.Y - a.Y * b.X;
        }

        /// <summary>
        /// Crosses a with a scalar along z. For example a = (1,0) and s = 1 gives (0,-1).
        /// </summary>
        public static Vector2 Cross(Vector2 a, float s)
        {
            return new Vector2(s * a.Y, -s * a.X);
        }

        /// <summary>
        /// Putting the scalar first flips the sign: s = 1 and a = (1,0) gives (0,1).
        /// </summary>
        public static Vector2 Cross(float s, Vector2 a)
        {
            return new Vector2(-s * a.Y, s * a.X);
        }

        public static Vector2 Abs(Vector2 v)
        {
            return new Vector2(Math.Abs(v.X), Math.Abs(v.Y));
        }

        public static Vector2 physMul(ref physMat22 A, Vector2 v)
        {
            return new Vector2(A.col1.X * v.X + A.col2.X * v.Y, A.col1.Y * v.X + A.col2.Y * v.Y);
        }

        /// <summary>
        /// Dots v with each column, which multiplies by the transpose of A; for a rotation this
        /// rotates back.
        /// </summary>
        public static Vector2 physMulT(ref physMat22 A, Vector2 v)
        {
            return new Vector2(Vector2.Dot(v, A.col1), Vector2.Dot(v, A.col2));
        }

        public static Vector2 physMul(ref physXForm T, Vector2 v)
        {
            float x = T.Position.X + T.R.col1.X * v.X + T.R.col2.X * v.Y;
            float y = T.Position.Y + T.R.col1.Y * v.X + T.R.col2.Y * v.Y;

            return new Vector2(x, y);
        }

        public static Vector2 physMulT(ref physXForm T, Vector2 v)
        {
            return physMulT(ref T.R, v - T.Position);
        }

        public static void Swap<T>(ref T a, ref T b)
        {
            T tmp = a;
            a = b;
            b = tmp;
        }

        public static bool IsValid(float x)
        {
            if (float.IsNaN(x))
            {
                // NaN.
                return false;
            }

            // Rejects both positive and negative infinity, so only finite values pass.
            return !float.IsInfinity(x);
        }

        public static bool IsValid(this Vector2 x)
        {
            return MathUtils.IsValid(x.X) && MathUtils.IsValid(x.Y);
        }
    }
}
