/*
 * Collects shared angle and trigonometry constants, the fixed frame length with conversions
 * between frames and time, and small static helpers for debug output, assertions, disposal and
 * reference release. The conversions depend only on GAME_ELAPSED_TIME, and the helpers keep no
 * state.
 */
#region Using Statements
using System.Diagnostics;
#endregion

namespace Escape
{
    /**
    * Class for constants
    */
    public static class itlConstants
    {
        public const double M_PI = 3.14159265358979323846;
        public const double M_PI_2 = (M_PI / 2.0f);
        public const double M_PI_4 = (M_PI / 4.0f);

        public const float RADIANS_OF_90_DEG = 1.57079633f;
        public const float RADIANS_OF_180_DEG = 3.14159265f;
        public const float RADIANS_OF_45_DEG = 0.785398163f;

        public const float PI_MULT_2 = (float)(System.Math.PI * 2.0f);

        public const float RADIANS_OF_NEG_90_DEG = -1.57079633f;

        public const float RADIANS_OF_60_DEG = (float)(System.Math.PI / 3.0f);
        public const float RADIANS_OF_30_DEG = (float)(System.Math.PI / 6.0f);
        public const float RADIANS_OF_150_DEG = (float)((System.Math.PI / 6.0f) * 5.0f);
        public const float RADIANS_OF_120_DEG = (float)((System.Math.PI / 3.0f) * 2.0f);

        /* Sine and Cosine Constants that are frequently used by the game.
         * Note: Mostly Radians of 30 degrees (and its multiples) is used for calculations by tiles.            
         */
        public const float COS_RADIANS_OF_60_DEG = 0.500000000000000000000000f;
        /// <summary>
        /// Each angle has a cosine and sine pair. The negative-angle pairs keep the cosine and flip
        /// the sign of the sine, since cos(-a) = cos(a) and sin(-a) = -sin(a).
        /// </summary>
        public const float SIN_RADIANS_OF_60_DEG = 0.866025403784438646763723f;

        public const float COS_NEG_RADIANS_OF_60_DEG = 0.500000000000000000000000f;
        public const float SIN_NEG_RADIANS_OF_60_DEG = -0.866025403784438646763723f;

        public const float COS_RADIANS_OF_30_DEG = 0.866025403784438646763723f;
        public const float SIN_RADIANS_OF_30_DEG = 0.500000000000000000000000f;

        public const float COS_NEG_RADIANS_OF_30_DEG = 0.866025403784438646763723f;
        public const float SIN_NEG_RADIANS_OF_30_DEG = -0.500000000000000000000000f;

        public const float COS_RADIANS_OF_120_DEG = -0.500000000000000000000000f;
        public const float SIN_RADIANS_OF_120_DEG = 0.866025403784438646763723f;

        public const float COS_NEG_RADIANS_OF_120_DEG = -0.500000000000000000000000f;
        public const float SIN_NEG_RADIANS_OF_120_DEG = -0.866025403784438646763723f;

        public const float COS_RADIANS_OF_150_DEG = -0.866025403784438646763723f;
        public const float SIN_RADIANS_OF_150_DEG = 0.500000000000000000000000f;

        public const float COS_NEG_RADIANS_OF_150_DEG = -0.866025403784438646763723f;
        public const float SIN_NEG_RADIANS_OF_150_DEG = -0.500000000000000000000000f;

        /// <summary>
        /// One game frame lasts this many milliseconds, and both conversions below scale by it, so
        /// changing it changes both.
        /// </summary>
        public const int GAME_ELAPSED_TIME = 30; // milliseconds
        public const float GAME_ELAPSED_TIME_INV = 1.0f / (float)GAME_ELAPSED_TIME;

        /// <summary>
        /// Returns seconds: 10 frames gives 10 * 30 * 0.001 = 0.3.
        /// </summary>
        public static float GAME_CONVERT_FRAME_TO_TIME(float x)
        {
            return x * (float)GAME_ELAPSED_TIME * 0.001f;
        }

        /// <summary>
        /// Divides by the frame length through its precomputed inverse, so a millisecond value
        /// becomes frames: 300 gives 300 / 30 = 10.
        /// </summary>
        public static float GAME_CONVERT_TIME_TO_FRAME(float x)
        {
            return x * GAME_ELAPSED_TIME_INV;
        }
    }

    /**
    * Class for some utility functions
    */
    public static class itlUtil
    {
        /// <summary>
        /// With the Conditional attribute, calls to this method, including the evaluation of their
        /// arguments, are left out of builds that do not define DEBUG. The body is empty in any
        /// case.
        /// </summary>
        [Conditional("DEBUG")]
        public static void DBGPRINTF(string message)
        {
        }

        [Conditional("DEBUG")]
        public static void ELVEVIO_ASSERT(bool bValue)
        {
        }

        /// <summary>
        /// Disposes the object only when it implements IDisposable. Null and other objects fall
        /// through with no effect, because the is test is false for null.
        /// </summary>
        public static void SAFE_DELETE(object pObject)
        {
            if (pObject is System.IDisposable)
                ((System.IDisposable)pObject).Dispose();
        }

        /// <summary>
        /// Returns true only when the object is an elvevioRefObject and its unref call returns 0.
        /// Null, other types and a nonzero result all give false.
        /// </summary>
        public static bool SAFE_RELEASE_REF(object pObject)
        {
            if (pObject != null && pObject is ELVEVIO.elvevioRefObject)
            {
                if (((ELVEVIO.elvevioRefObject)pObject).unref() == 0)
                {
                    return true; 
                }
                else
                {
                    return false;
                }
            }
            return false;
        }
    }
}
