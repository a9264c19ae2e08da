using System;

namespace Escape
{
    /// <summary>
    /// Seedable pseudo-random generator keeping a pool of N words; a fresh pool is computed only
    /// after all N values have been handed out.
    /// </summary>
    public class itlRandomNumber
    {
        // constants
        private const int N = 624;
        private const int M = 397;

        // member variables and structures
        private static int MATRIX_A = unchecked((int)0x9908b0df);
        private static int UPPER_MASK = unchecked((int)0x80000000);
        private static int LOWER_MASK = unchecked((int)0x7fffffff);

        private int y;
        private int mti;
        private int[] mag01 = new[] { 0x0, MATRIX_A };
        private int[] mt = new int[N];
        private int m_iSeed;


        // construction/destruction
        public itlRandomNumber()
        {
            // use the current time as an initial seed
            setSeed((int)DateTime.Now.Ticks);
        }


        // public methods
        public int fastRandInt()
        {
            // only need to generate a new pool of values every N value
            if (mti >= N)
            {
                // set the seed
                if (mti == N + 1)
                    setSeed(5489);

                // calculate the next N values
                int kk = 0;
                // First N-M entries mix with the entry M ahead; the next loop wraps around to the
                // start of the pool.
                for (; kk < N - M; ++kk)
                {
                    y = mt[kk] & UPPER_MASK | mt[kk + 1] & LOWER_MASK;
                    // The low bit of y picks 0 or MATRIX_A from mag01, so no branch is needed. The
                    // shifts are logical, on the bits as unsigned.
                    mt[kk] = mt[kk + M] ^ (int)((uint)y >> 1) ^ mag01[y & 0x1];
                }
                for (; kk < N - 1; ++kk)
                {
                    y = mt[kk] & UPPER_MASK | mt[kk + 1] & LOWER_MASK;
                    mt[kk] = mt[kk + (M - N)] ^ (int)((uint)y >> 1) ^ mag01[y & 0x1];
                }
                // take care of that last one
                y = mt[N - 1] & UPPER_MASK | mt[0] & LOWER_MASK;
                mt[N - 1] = mt[M - 1] ^ (int)((uint)y >> 1) ^ mag01[y & 0x1];

                // Resetting to zero restarts reading from the refreshed pool.
                mti = 0;
            }

            // do some weird bit-shifting and twisting
            y = mt[mti++];
            // Right shifts are logical, so negative values drag in no sign bits.
            y ^= (int)((uint)y >> 11);
            y ^= y << 7 & unchecked((int)0x9d2c5680);
            y ^= y << 15 & unchecked((int)0xefc60000);
            y ^= (int)((uint)y >> 18);

            return (y);
        }

        /// <summary>
        /// Output covers the full signed int range; dividing by int.MaxValue gives roughly -1..1,
        /// then +1 and *0.5 maps it to 0..1 (int.MinValue gives a value just under 0).
        /// </summary>
        public float fastRandFloat()
        {
            // get the random integer
            int i = fastRandInt();

            // return the integer converted to a float 0.0 - 1.0
            return (((float)i / 2147483647.0f + 1) * 0.5f);	//  0x7FFFFFFF
        }

        /// <summary>
        /// Same mapping scaled into low..high; e.g. a middle value near 0 gives (0+1)*0.5*(10-2)+2
        /// = 6 for low 2, high 10.
        /// </summary>
        public float fastRandFloat(float low, float high)
        {
            // get the random integer
            int i = fastRandInt();

            // return the integer converted to a float between low and high
            return (((float)i / 2147483647.0f + 1) * 0.5f * (high - low) + low);	//  0x7FFFFFFF
        }

        /// <summary>
        /// Rebuilds the whole pool from one seed and leaves mti at N, so the next draw computes a
        /// fresh pool.
        /// </summary>
        public void setSeed(int iSeed)
        {
            // set initial seed
            mt[0] = iSeed & int.Parse("ffffffff", System.Globalization.NumberStyles.HexNumber);

            // twist 'em up
            for (mti = 1; mti < N; mti++)
            {
                // super cool twistery outputs a setting that should be good for pseudo-random predictable behavior
                mt[mti] = 1812433253 * (mt[mti - 1] ^ (int)((uint)mt[mti - 1] >> 30)) + mti;
                // Parsing "ffffffff" as int gives -1, so this mask keeps every bit.
                mt[mti] &= int.Parse("ffffffff", System.Globalization.NumberStyles.HexNumber);
            }

            // store the seed for reference
            m_iSeed = iSeed;
        }

        public int getSeed()
        {
            return m_iSeed;
        }
    }
}
