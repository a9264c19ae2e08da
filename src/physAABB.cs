using Microsoft.Xna.Framework;

namespace Escape
{
    //=======================================================================================================
    //physAABB
    //A box. Lower bound and upper bound.
    //=======================================================================================================
    public struct physAABB
    {
        /// <summary>
        /// Smallest x and y corner; upperBound holds the largest.
        /// </summary>
        public Vector2 lowerBound;
        public Vector2 upperBound;

    }//end struct
}//end namespace
