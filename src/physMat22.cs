/*
 * A 2x2 matrix stored as two column vectors, used as the rotation in physXForm and by the
 * MathUtils multiply helpers. It can be built from columns, from row-major entries, or from an
 * angle as a counter-clockwise rotation. It can also report that angle back, invert itself, and
 * solve A·x = b directly.
 */
using System;
using Microsoft.Xna.Framework;

namespace Escape
{
    public struct physMat22
    {
        public Vector2 col1;
        public Vector2 col2;

        public physMat22(Vector2 c1, Vector2 c2)
        {
            col1 = c1;
            col2 = c2;
        }

        /// <summary>
        /// The arguments are given row by row but stored by column, so a21 goes into col1.Y.
        /// </summary>
        public physMat22(float a11, float a12, float a21, float a22)
        {
            col1 = new Vector2(a11, a21);
            col2 = new Vector2(a12, a22);
        }

        public physMat22(float angle)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            col1 = new Vector2(c, s);
            col2 = new Vector2(-s, c);
        }

        public void Set(Vector2 c1, Vector2 c2)
        {
            col1 = c1;
            col2 = c2;
        }

        public void Set(float angle)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            col1.X = c; col2.X = -s;
            col1.Y = s; col2.Y = c;
        }

        public void SetIdentity()
        {
            col1.X = 1.0f; col2.X = 0.0f;
            col1.Y = 0.0f; col2.Y = 1.0f;
        }

        public void SetZero()
        {
            col1.X = 0.0f; col2.X = 0.0f;
            col1.Y = 0.0f; col2.Y = 0.0f;
        }

        /// <summary>
        /// Reads the angle from the first column, which gives the rotation angle only while the
        /// matrix is a rotation.
        /// </summary>
        public float GetAngle()
        {
            return (float)Math.Atan2(col1.Y, col1.X);
        }

        public physMat22 GetInverse()
        {
            float a = col1.X, b = col2.X, c = col1.Y, d = col2.Y;
            physMat22 B = new physMat22();
            float det = a * d - b * c;
            // For a singular matrix det stays 0, so the result is the zero matrix and no division
            // by zero happens.
            if (det != 0.0f)
            {
                det = 1.0f / det;
            }
            B.col1.X = det * d;	B.col2.X = -det * b;
            B.col1.Y = -det * c;	B.col2.Y = det * a;

            return B;
        }

        public Vector2 Solve(Vector2 b)
        {
            float a11 = col1.X, a12 = col2.X, a21 = col1.Y, a22 = col2.Y;
            float det = a11 * a22 - a12 * a21;
            // The same guard applies here: a singular matrix returns (0,0).
            if (det != 0.0f)
            {
                det = 1.0f / det;
            }
            return new Vector2
                (
                    det * (a22 * b.X - a12 * b.Y),
                    det * (a11 * b.Y - a21 * b.X)
                );
        }
    }
}
