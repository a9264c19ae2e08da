/*
 * Holds a 4x4 float matrix in a 16-element array, row by row, with translation in elements 12 to
 * 14. A new matrix is all zeros, so Identity is normally called first. Scale, Translation and
 * RotateXY overwrite only their own elements rather than combining with what is there, while Mult
 * combines two matrices into a new one. Values exposes the array itself.
 */
using System;

namespace Escape
{
    public class elvevioMatrix4
    {
        private float[] m_mat = new float[16];

        public elvevioMatrix4()
        {
        }

        public void Identity()
        {
            m_mat[0] = 1.0f; m_mat[1] = 0.0f; m_mat[2] = 0.0f; m_mat[3] = 0.0f;
            m_mat[4] = 0.0f; m_mat[5] = 1.0f; m_mat[6] = 0.0f; m_mat[7] = 0.0f;
            m_mat[8] = 0.0f; m_mat[9] = 0.0f; m_mat[10] = 1.0f; m_mat[11] = 0.0f;
            m_mat[12] = 0.0f; m_mat[13] = 0.0f; m_mat[14] = 0.0f; m_mat[15] = 1.0f;
        }

        public void Scale(float x, float y, float z)
        {
            // Writes only the diagonal, so Scale after RotateXY replaces the rotation's cosine
            // terms, and RotateXY after Scale replaces x and y scale.
            m_mat[0] = x;
            m_mat[5] = y;
            m_mat[10] = z;
        }

        public void Translation(float x, float y, float z)
        {
            m_mat[12] = x;
            m_mat[13] = y;
            m_mat[14] = z;
        }

        public void RotateXY(float angle)
        {
            // Angle is in radians; for π/2, c=0 and s=1, so with row vectors (1,0) maps to (0,1).
            float c = (float)Math.Cos(angle);
            float s = (float)Math.Sin(angle);
            m_mat[0] = c; m_mat[1] = s;
            m_mat[4] = -s; m_mat[5] = c;
        }

        public static elvevioMatrix4 Mult(ref elvevioMatrix4 A, ref elvevioMatrix4 B)
        {
            // Element [r*4+c] is row r of A dotted with column c of B, giving the product A·B; A
            // and B are only read.
            elvevioMatrix4 C = new elvevioMatrix4();
            C.m_mat[0] = A.m_mat[0] * B.m_mat[0] + A.m_mat[1] * B.m_mat[4] + A.m_mat[2] * B.m_mat[8] + A.m_mat[3] * B.m_mat[12];
            C.m_mat[1] = A.m_mat[0] * B.m_mat[1] + A.m_mat[1] * B.m_mat[5] + A.m_mat[2] * B.m_mat[9] + A.m_mat[3] * B.m_mat[13];
            C.m_mat[2] = A.m_mat[0] * B.m_mat[2] + A.m_mat[1] * B.m_mat[6] + A.m_mat[2] * B.m_mat[10] + A.m_mat[3] * B.m_mat[14];
            C.m_mat[3] = A.m_mat[0] * B.m_mat[3] + A.m_mat[1] * B.m_mat[7] + A.m_mat[2] * B.m_mat[11] + A.m_mat[3] * B.m_mat[15];
            C.m_mat[4] = A.m_mat[4] * B.m_mat[0] + A.m_mat[5] * B.m_mat[4] + A.m_mat[6] * B.m_mat[8] + A.m_mat[7] * B.m_mat[12];
            C.m_mat[5] = A.m_mat[4] * B.m_mat[1] + A.m_mat[5] * B.m_mat[5] + A.m_mat[6] * B.m_mat[9] + A.m_mat[7] * B.m_mat[13];
            C.m_mat[6] = A.m_mat[4] * B.m_mat[2] + A.m_mat[5] * B.m_mat[6] + A.m_mat[6] * B.m_mat[10] + A.m_mat[7] * B.m_mat[14];
            C.m_mat[7] = A.m_mat[4] * B.m_mat[3] + A.m_mat[5] * B.m_mat[7] + A.m_mat[6] * B.m_mat[11] + A.m_mat[7] * B.m_mat[15];
            C.m_mat[8] = A.m_mat[8] * B.m_mat[0] + A.m_mat[9] * B.m_mat[4] + A.m_mat[10] * B.m_mat[8] + A.m_mat[11] * B.m_mat[12];
            C.m_mat[9] = A.m_mat[8] * B.m_mat[1] + A.m_mat[9] * B.m_mat[5] + A.m_mat[10] * B.m_mat[9] + A.m_mat[11] * B.m_mat[13];
            C.m_mat[10] = A.m_mat[8] * B.m_mat[2] + A.m_mat[9] * B.m_mat[6] + A.m_mat[10] * B.m_mat[10] + A.m_mat[11] * B.m_mat[14];
            C.m_mat[11] = A.m_mat[8] * B.m_mat[3] + A.m_mat[9] * B.m_mat[7] + A.m_mat[10] * B.m_mat[11] + A.m_mat[11] * B.m_mat[15];
            C.m_mat[12] = A.m_mat[12] * B.m_mat[0] + A.m_mat[13] * B.m_mat[4] + A.m_mat[14] * B.m_mat[8] + A.m_mat[15] * B.m_mat[12];
            C.m_mat[13] = A.m_mat[12] * B.m_mat[1] + A.m_mat[13] * B.m_mat[5] + A.m_mat[14] * B.m_mat[9] + A.m_mat[15] * B.m_mat[13];
            C.m_mat[14] = A.m_mat[12] * B.m_mat[2] + A.m_mat[13] * B.m_mat[6] + A.m_mat[14] * B.m_mat[10] + A.m_mat[15] * B.m_mat[14];
            C.m_mat[15] = A.m_mat[12] * B.m_mat[3] + A.m_mat[13] * B.m_mat[7] + A.m_mat[14] * B.m_mat[11] + A.m_mat[15] * B.m_mat[15];
            return C;
        }

        public float[] Values()
        {
            // Returns the live array, so writes through it change this matrix.
            return m_mat;
        }
    }
}
