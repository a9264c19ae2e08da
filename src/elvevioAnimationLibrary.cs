using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ELVEVIO;

namespace Escape
{
    //=======================================================================================================
    //elvevioAnimationData
    //raw data class for the library
    //=======================================================================================================
    public class elvevioAnimationData
    {
        /// <summary>
        /// Byte offsets inside one sprite record: id, x as two bytes, y as two bytes, then an
        /// optional flip byte.
        /// </summary>
        public const byte ANIM_DATA_SPRITEID = 0;
        public const byte ANIM_DATA_X = 2;
        public const byte ANIM_DATA_Y = 4;
        public const byte ANIM_DATA_FLIP = 5;
        public const byte ANIM_SIZE = 5;
        private const byte MAX_POINTS = 255;

        public byte m_iNumOfFrames;
        /// <summary>
        /// Bit 7 means each frame has a leading duration byte; bit 6 adds a flip byte to each
        /// sprite; bits 0-5 give the number of sprites.
        /// </summary>
        protected byte m_flags;						// first bit for duration, second bit for rotation, last 6 bits for numberofsprites
        protected ushort m_iStride;					// number of bytes per frame (calculated using m_flags)
        internal sbyte[] aFrames;					//aFrames = new byte[m_iNumOfFrames * m_iStride]
        internal sbyte[] m_iPointsX;
        internal sbyte[] m_iPointsY;
        internal byte[] m_iPointsPerFrame;

        internal short m_iTopLeftX;
        internal short m_iTopLeftY;
        internal short m_iExtendWidth;
        internal short m_iExtendHeight;

        //----------------------------------------------------------------------
        public static elvevioAnimationData createInstance(byte iNumOfFrames, byte flags)
        {
            elvevioAnimationData pAnimData = new elvevioAnimationData();
            pAnimData.m_iNumOfFrames = iNumOfFrames;
            pAnimData.m_flags = flags;
            // Sprites times 5 or 6 bytes, plus one duration byte. For example, flags 0xC2 gives 2
            // sprites times 6 plus 1, so 13 bytes per frame.
            pAnimData.m_iStride = (ushort)((flags & 0x3F)
                                            * (5 + ((flags & 0x40) >> 6))
                                            + (flags >> 7));
            pAnimData.aFrames = new sbyte[iNumOfFrames * pAnimData.m_iStride];

            pAnimData.m_iPointsPerFrame = new byte[iNumOfFrames];
            // Room for up to 255 points per frame, but points are packed one frame after another,
            // not one frame per block of 255.
            pAnimData.m_iPointsX = new sbyte[iNumOfFrames * MAX_POINTS];
            pAnimData.m_iPointsY = new sbyte[iNumOfFrames * MAX_POINTS];

            return pAnimData;
        }

        //----------------------------------------------------------------------
        // In get's always need to parse to full byte to byte for to perform the bitmask getter
        //the sprite id of the ith sprite
        public byte getSpriteId(sbyte iFrame, sbyte iSpriteNum)
        {
            // Skips the frame's duration byte if there is one, then whole sprite records. The
            // frame is read as a byte, as the frame count is, so frames 128 to 254 are found.
            int index = (m_iStride * (byte)iFrame) +
                        (m_flags >> 7) +
                        (iSpriteNum * (5 + ((m_flags & 0x40) >> 6)));

            return (byte)aFrames[index];
        }

        //----------------------------------------------------------------------
        // Offset of the permutation of the sprite in this frame
        public short getXOffset(sbyte iFrame, sbyte iSpriteNum)
        {
            int index = (m_iStride * iFrame) +
                        (m_flags >> 7) +
                        (iSpriteNum * (5 + ((m_flags & 0x40) >> 6))) +
                        ANIM_DATA_X;

            // index holds the low byte and index - 1 the high byte. The & 0xFF stops the signed
            // low byte from extending its sign.
            int parseLowBytes = aFrames[index];
            int parseHighBytes = aFrames[index - 1];

            return (short)(parseHighBytes << 8 | (parseLowBytes & 0xFF));
        }

        //----------------------------------------------------------------------
        public short getYOffset(sbyte iFrame, sbyte iSpriteNum)
        {
            int index = (m_iStride * iFrame) +
                        (m_flags >> 7) +
                        (iSpriteNum * (5 + ((m_flags & 0x40) >> 6))) +
                        ANIM_DATA_Y;

            int parseLowBytes = aFrames[index];
            int parseHighBytes = aFrames[index - 1];

            return (short)((parseHighBytes << 8) | (parseLowBytes & 0xFF));
        }

        // Determine if the ith sprite for thesi frame is flipped vertically
        //----------------------------------------------------------------------
        public byte getFlipped(sbyte iFrame, sbyte iSpriteNum)
        {
            if (isFlipped() != 0)
            {
                int index = (m_iStride * iFrame) +
                            (m_flags >> 7) +
                            (iSpriteNum * (5 + ((m_flags & 0x40) >> 6))) +
                            ANIM_DATA_FLIP;

                return (byte)aFrames[index];
            }
            return 0;
        }

        // The duration of this frame
        //----------------------------------------------------------------------
        public ushort getDuration(sbyte iFrame)
        {
            int index = (m_iStride * (byte)iFrame);

            if (isDuration() != 0)
            {
                // Stored in tens of milliseconds, so a byte of 12 means 120 ms. The cast to byte
                // reads the signed value back as 0-255.
                return (ushort)((byte)aFrames[index] * 10);
            }

            // Animations without a duration byte report 0 for every frame.
            return 0;
        }

        // Returns the number of sprites of this frame is composed of (at most 63)
        //----------------------------------------------------------------------
        public byte getNumOfSprites()
        {
            return (byte)(m_flags & 0x3F);
        }

        // Determine if this frame is rotated
        //----------------------------------------------------------------------
        public byte isFlipped()
        {
            return (byte)((m_flags & 0x40) >> 6);
        }

        // Determine if this frame has duration
        //----------------------------------------------------------------------
        public byte isDuration()
        {
            return (byte)(m_flags >> 7);
        }

        // The points data is stored in this frame
        public sbyte getPointX(sbyte iFrame, sbyte iPoint)
        {
            int iActualIndex = 0;
            //ok this is a little silly. 
            for (int i = 0; i < iFrame; i++)
            {
                iActualIndex += m_iPointsPerFrame[i];
            }

            iActualIndex += iPoint;

            return m_iPointsX[iActualIndex];
        }

        //----------------------------------------------------------------------
        public sbyte getPointY(sbyte iFrame, sbyte iPoint)
        {
            int iActualIndex = 0;
            //ok this is a little silly. 
            for (int i = 0; i < iFrame; i++)
            {
                iActualIndex += m_iPointsPerFrame[i];
            }

            iActualIndex += iPoint;

            return m_iPointsY[iActualIndex];
        }

        //----------------------------------------------------------------------
        // The number of points in this animation
        public byte getNumPoints(sbyte iFrame)
        {
            if (iFrame < 0) return 0;
            return m_iPointsPerFrame[iFrame];
        }

        //----------------------------------------------------------------------
        public uint getTotalDuration()
        {
            uint iDuration = 0;
            for (int i = 0; i < m_iNumOfFrames; i++)
            {
                iDuration += this.getDuration((sbyte)i);
            }
            return iDuration;
        }

        public short TopLeftX() { return m_iTopLeftX; }
        public short TopLeftY() { return m_iTopLeftY; }
        public short ExtendWidth() { return m_iExtendWidth; }
        public short ExtendHeight() { return m_iExtendHeight; }

    }//end class

    //=======================================================================================================
    //elvevioAnimationSetData
    //This class is within the animation library and is not supposed to be used anywhere else
    //=======================================================================================================
    class elvevioAnimationSetData
    {
        internal System.Collections.Generic.List<elvevioAnimationData> aAnimations; // Array for the data of the images you want to animate

        internal byte m_iSpriteSetId;

        public static elvevioAnimationSetData createInstance(byte iAnimationCount, byte iSpriteSetId)
        {
            elvevioAnimationSetData pAnimSet = new elvevioAnimationSetData();

            pAnimSet.aAnimations = new System.Collections.Generic.List<elvevioAnimationData>(iAnimationCount);
            pAnimSet.m_iSpriteSetId = iSpriteSetId;

            return pAnimSet;
        }

        private elvevioAnimationSetData()
        {
            aAnimations = null;
        }
    }

    //=======================================================================================================
    //elvevioAnimationLibrary
    //This class holds the animation sets found in your animation library file that is created by the tool.
    //=======================================================================================================
    public class elvevioAnimationLibrary
    {
        private const byte SPRITE_ID_NULL = 255;

        private System.Collections.Generic.List<elvevioAnimationSetData> m_aAnimationSets; // Array for animation sets
        private elvevioSpriteLibrary m_pSpriteLibrary;

        //----------------------------------------------------------------------
        public static elvevioAnimationLibrary createInstance(uint iFileHash, string pszArchiveFilename, elvevioSpriteLibrary pSpriteLibrary)
        {
            elvevioAnimationLibrary pAnimLibrary = new elvevioAnimationLibrary();

            pAnimLibrary.m_pSpriteLibrary = pSpriteLibrary;

            elvevioInputStream pInputStream = elvevioInputStream.createInstance(iFileHash, pszArchiveFilename);
            if (pInputStream != null)
            {
                byte iNumAnimationSets = pInputStream.readByte();
                pAnimLibrary.m_aAnimationSets = new System.Collections.Generic.List<elvevioAnimationSetData>();
                elvevioAnimationSetData pCurrAnimSetData = null;
                elvevioAnimationData pCurrAnimData = null;

                //Load up all animation set data
                for (byte i = 0; i < iNumAnimationSets; i++)
                {
                    byte iSpriteSetId = pInputStream.readByte();
                    byte iNumOfAnims = pInputStream.readByte();
                    uint iDataOffset = 0;
                    uint iPointOffset = 0;

                    //Make a new anim set data
                    pCurrAnimSetData = elvevioAnimationSetData.createInstance(iNumOfAnims, iSpriteSetId);


                    //Each animation set will have several animations in it
                    for (byte j = 0; j < iNumOfAnims; j++)
                    {
                        byte iFlags = pInputStream.readByte();
                        short iTopLeftX = (short)pInputStream.readShort();
                        short iTopLeftY = (short)pInputStream.readShort();
                        short iExtendWidth = (short)pInputStream.readShort();
                        short iExtendHeight = (short)pInputStream.readShort();

                        byte iNumOfFrames = pInputStream.readByte();
                        pCurrAnimData = elvevioAnimationData.createInstance(iNumOfFrames, iFlags);
                        pCurrAnimData.m_iTopLeftX = iTopLeftX;
                        pCurrAnimData.m_iTopLeftY = iTopLeftY;
                        pCurrAnimData.m_iExtendWidth = iExtendWidth;
                        pCurrAnimData.m_iExtendHeight = iExtendHeight;

                        iDataOffset = 0;
                        iPointOffset = 0;

                        //Each animation might have multiple frames
                        for (byte k = 0; k < iNumOfFrames; k++)
                        {
                            // Must follow the same byte order as the getters above: duration, then
                            // for each sprite its id, x high, x low, y high, y low and optional
                            // flip.
                            if ((iFlags >> 7) == 1)
                            {
                                pCurrAnimData.aFrames[iDataOffset++] = (sbyte)pInputStream.readByte();
                            }

                            for (uint l = 0; l < (iFlags & 0x3F); l++)
                            {
                                short iPositionX, iPositionY;
                                pCurrAnimData.aFrames[iDataOffset++] = (sbyte)pInputStream.readByte();

                                iPositionX = (short)pInputStream.readShort();
                                pCurrAnimData.aFrames[iDataOffset++] = (sbyte)((iPositionX >> 8) & 0xFF);
                                pCurrAnimData.aFrames[iDataOffset++] = (sbyte)((iPositionX) & 0xFF);

                                iPositionY = (short)pInputStream.readShort();
                                pCurrAnimData.aFrames[iDataOffset++] = (sbyte)((iPositionY >> 8) & 0xFF);
                                pCurrAnimData.aFrames[iDataOffset++] = (sbyte)((iPositionY) & 0xFF);

                                if ((iFlags & 0x40) == 0x40) // Rotation flag
                                {
                                    pCurrAnimData.aFrames[iDataOffset++] = (sbyte)pInputStream.readByte();
                                }

                            }

                            byte iNumPoints = pInputStream.readByte();
                            pCurrAnimData.m_iPointsPerFrame[k] = iNumPoints;

                            for (byte p = 0; p < iNumPoints; p++)
                            {
                                pCurrAnimData.m_iPointsX[iPointOffset] = (sbyte)pInputStream.readByte();
                                pCurrAnimData.m_iPointsY[iPointOffset++] = (sbyte)pInputStream.readByte();
                            }
                        }

                        //Add animation to animation set
                        pCurrAnimSetData.aAnimations.Add(pCurrAnimData);
                    }

                    //Add animation set to the list of animations sets
                    pAnimLibrary.m_aAnimationSets.Add(pCurrAnimSetData);
                }

                // A missing stream leaves m_aAnimationSets null, so every getter will then throw.
                pInputStream.close();
            }
            return pAnimLibrary;
        }

        //----------------------------------------------------------------------
        //Returns the spriteset to get the image from
        public short updateFrame(uint iElapsedTime, elvevioAnimationInfo AnimationInfo, ref byte spriteId)
        {
            if (null == AnimationInfo)
            {
                return -1;
            }

            if (AnimationInfo.m_bPlay)
            {
                byte iFrameCount;

                // Only one frame can move per call, even when iElapsedTime covers several frames.
                AnimationInfo.m_iAnimationFrameDuration -= (int)iElapsedTime;
                iFrameCount = getFrameCount(AnimationInfo.m_iAnimationSetId, AnimationInfo.m_iAnimationId);

                if (AnimationInfo.m_iAnimationFrameDuration < 0)
                {
                    AnimationInfo.m_iAnimationFrame++;
                    if (AnimationInfo.m_iAnimationFrame < iFrameCount)
                    {
                        // Carries the overshoot into the next frame so timing does not drift.
                        AnimationInfo.m_iAnimationFrameDuration += getFrameDuration(AnimationInfo.m_iAnimationSetId, AnimationInfo.m_iAnimationId, AnimationInfo.m_iAnimationFrame);
                    }
                    else if (AnimationInfo.m_iAnimationFrame >= iFrameCount)
                    {
                        switch (AnimationInfo.m_playType)
                        {
                            //Always looping animations go back to frame 0
                            case elvevioAnimationInfo.ePlayType.ANIMATION_ALWAYS_LOOP:
                                AnimationInfo.m_iAnimationFrame = 0;
                                break;

                            //Key press loop animations goes back to frame 0 and DOESN'T play until the key press sets
                            //it to play again
                            case elvevioAnimationInfo.ePlayType.ANIMATION_KEY_PRESS_LOOP:
                                AnimationInfo.m_iAnimationFrame = 0;
                                AnimationInfo.m_bPlay = false;
                                break;

                            //Once and stay animations stop on the last frame
                            case elvevioAnimationInfo.ePlayType.ANIMATION_ONCE_AND_STAY:
                                AnimationInfo.m_iAnimationFrame = (byte)(iFrameCount - 1);
                                break;
                        }//end switch

                        // Unlike the branch above, this discards the overshoot.
                        AnimationInfo.m_iAnimationFrameDuration = getFrameDuration(AnimationInfo.m_iAnimationSetId, AnimationInfo.m_iAnimationId, AnimationInfo.m_iAnimationFrame);
                    }//end if
                }//end if
            }

            //We do this because we don't want all the animations on screen to draw these sprites
            //This will only change if the animation set id changes
            byte iSpriteSetId = getSpriteSetId(AnimationInfo.m_iAnimationSetId);

            //We do this because we don't want all the animations on screen to draw these sprites
            //This will change at every frame
            //An important note: Our animation editor adds all sprites into the construction of the animation. We only need to
            //optimize it so that it loads only one sprite
            spriteId = getSpriteId(AnimationInfo.m_iAnimationSetId, AnimationInfo.m_iAnimationId, AnimationInfo.m_iAnimationFrame, 0);
            if (spriteId == SPRITE_ID_NULL)
            {
                return -1;
            }

            return iSpriteSetId;
        }//end method

        //getters
        //----------------------------------------------------------------------
        //iAnimationSetId starts at [0,(iNumOfAnimationSets-1)] to pick an animation set
        //iAnimationId starts at [0,(iNumOfAnims-1)] to pick an animation in that set
        //iFrame starts at [0, iNumOfFrames-1] to pick a frame for that animation
        //iSpriteIndex starts at [0, iNumOfSprites] to pick a sprite for the frame that has multiple sprites
        //The duration an animation should stay on a certain frame
        public ushort getFrameDuration(byte iAnimationSetId, byte iAnimationId, byte iFrame)
        {
            return m_aAnimationSets[iAnimationSetId].aAnimations[iAnimationId].getDuration((sbyte)iFrame);
        }

        //----------------------------------------------------------------------
        public byte getFrameCount(byte iAnimationSetId, byte iAnimationId)
        {
            return m_aAnimationSets[iAnimationSetId].aAnimations[iAnimationId].m_iNumOfFrames;
        }

        //----------------------------------------------------------------------
        //The spriteId needed at a current frame
        public byte getSpriteId(byte iAnimationSetId, byte iAnimationId, byte iFrame, byte iSpriteIndex)
        {

            return m_aAnimationSets[iAnimationSetId].aAnimations[iAnimationId].getSpriteId((sbyte)iFrame, (sbyte)iSpriteIndex);
        }

        //----------------------------------------------------------------------
        //The spriteset id for the animation in the current animation set id
        public byte getSpriteSetId(byte iAnimationSetId)
        {
            return m_aAnimationSets[iAnimationSetId].m_iSpriteSetId;
        }

        //----------------------------------------------------------------------
        public elvevioAnimationData getAnimation(byte iAnimationSetId, byte iAnimationId)
        {
            return m_aAnimationSets[iAnimationSetId].aAnimations[iAnimationId];
        }

    };//end class
}//end namespace
