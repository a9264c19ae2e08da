using System;
using ELVEVIO;
using Microsoft.Xna.Framework;

namespace Escape
{
	/// <summary>
	/// Represents a row-major 2x2 matrix, with a translate vector 
	/// </summary>
	public class elvevioMatrix2
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="elvevioMatrix2"/> class.
		/// </summary>
		public elvevioMatrix2()
		{
			// m_mat starts as all zeros, not the identity, so call Identity before using the
			// matrix.
			tX = 0.0f;
			tY = 0.0f;
		}

		/// <summary>
		/// Set to the identity matrix
		/// </summary>
		public void Identity()
		{
			m_mat[0] = 1.0f;
			m_mat[1] = 0.0f;
			m_mat[2] = 0.0f;
			m_mat[3] = 1.0f;

			tX = 0.0f;
			tY = 0.0f;
		}

		/// <summary>
		/// Scales the matrix in the X and Y axis
		/// </summary>
		/// <param name="x">The value to scale by along the X axis</param>
		/// <param name="y">The value to scale by along the Y axis</param>
		public void Scale(float x, float y)
		{
			// Scale overwrites the diagonal and leaves the off-diagonal terms alone. It does not
			// compose with an existing rotation.
			m_mat[0] = x; 
			m_mat[3] = y;
		}

		/// <summary>
		/// Rotates the matrix in the X and Y axis
		/// </summary>
		/// <param name="angle">The angle (in radian)</param>
		public void RotateXY(float angle)
		{
			float fCos = (float)Math.Cos(angle);
			float fSin = (float)Math.Sin(angle);

			m_mat[0] = fCos;
			m_mat[1] = fSin;
			m_mat[2] = -fSin;
			m_mat[3] = fCos;
		}

		/// <summary>
		/// Translates the matrix in the X and Y axis
		/// </summary>
		/// <param name="x">The distance to translate along the x-axis</param>
		/// <param name="y">The distance to translate along the y-axis</param>
		public void Transform(float x, float y)
		{
			// The translation is replaced, not added to.
			tX = x;
			tY = y;
		}

		#region Static Methods

		public static elvevioMatrix2 Mult(ref elvevioMatrix2 A, ref elvevioMatrix2 B)
		{
			elvevioMatrix2 res = new elvevioMatrix2();
			// Mult only combines the 2x2 parts. The result's translation stays at zero, so the
			// translations of A and B are both discarded.
			res.m_mat[0] = A.m_mat[0] * B.m_mat[0] + A.m_mat[1] * B.m_mat[2];
			res.m_mat[1] = A.m_mat[0] * B.m_mat[1] + A.m_mat[1] * B.m_mat[3];
			res.m_mat[2] = A.m_mat[2] * B.m_mat[0] + A.m_mat[3] * B.m_mat[2];
			res.m_mat[3] = A.m_mat[2] * B.m_mat[1] + A.m_mat[3] * B.m_mat[3];

			return res;
		}

		public Vector2 Mult(Vector2 v)
		{
			// Each output component takes one row of the matrix plus the translation. For example,
			// after RotateXY(π/2) the vector (1,0) maps to (0,-1), before translation.
			return new Vector2(v.X * m_mat[0] + v.Y * m_mat[1] + tX, v.X * m_mat[2] + v.Y * m_mat[3] + tY);
		}

		#endregion

		#region Variables

		// Translation vector
		private float tX;
		private float tY;

		/// <summary>
		/// The row-major matrix values [x0, y0, x1, y1]
		/// </summary>
		private float[] m_mat = new float[4];

		#endregion
	}
}
