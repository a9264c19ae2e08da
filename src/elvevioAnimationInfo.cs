using Microsoft.Xna.Framework;

namespace Escape
{
    //=======================================================================================================
    //elvevioAnimationInfo
    //A class that holds playing info for the animation library
    //=======================================================================================================
    public class elvevioAnimationInfo
    {
        public enum ePlayType
        {
            /// <summary>
            /// Plays once, then goes back to frame 0 and stops until m_bPlay is set again.
            /// </summary>
            ANIMATION_KEY_PRESS_LOOP,   //Each key press will cause the playType to go back to 0
            ANIMATION_ALWAYS_LOOP,      //Animation will always loop
            /// <summary>
            /// Plays once and holds the last frame; m_bPlay stays true.
            /// </summary>
            ANIMATION_ONCE_AND_STAY,    //Animation will play end once and stay at the last frame
        };

        public bool m_bPlay;							//true if playing, false if not
        public byte m_iAnimationSetId;
        public byte m_iAnimationId;							//Which animation
        public byte m_iAnimationFrame;						//Current Frame
        /// <summary>
        /// Milliseconds left on the current frame; updateFrame counts it down and moves to the next
        /// frame once it drops below zero.
        /// </summary>
        public int m_iAnimationFrameDuration;				//Current Duration of the current frame
        /// <summary>
        /// Sum of all frame durations, in milliseconds.
        /// </summary>
        public int m_iTotalperiod;							//Total frame duration of the animation being animated
        public ePlayType m_playType;						//0-loop, key press loop; 1-loop; 2-once and stay

        protected elvevioAnimationLibrary m_pAnimationLibrary;

        protected elvevioAnimationInfo()
        {
        }

        protected elvevioAnimationInfo(bool bPlay, ePlayType playType, byte iAnimationSetId, byte iAnimationId)
        {
            m_bPlay = bPlay;
            m_iAnimationSetId = iAnimationSetId;
            m_iAnimationId = iAnimationId;
            m_iAnimationFrame = 0;
            m_iAnimationFrameDuration = 0;
            m_iTotalperiod = 0;
            m_playType = playType;
        }

        /// <summary>
        /// Starts on frame 0 with that frame's duration and adds up every frame's duration into
        /// m_iTotalperiod.
        /// </summary>
        public static elvevioAnimationInfo createInstance(bool bPlay, ePlayType playType, byte iAnimationSetId, byte iAnimationId, elvevioAnimationLibrary AnimationLibrary)
        {
            elvevioAnimationInfo pAnimInfo = new elvevioAnimationInfo(bPlay, playType, iAnimationSetId, iAnimationId);
            pAnimInfo.m_pAnimationLibrary = AnimationLibrary;
            pAnimInfo.m_iAnimationFrameDuration = AnimationLibrary.getFrameDuration(iAnimationSetId, iAnimationId, 0);

            byte iNumOfFrames = AnimationLibrary.getFrameCount(iAnimationSetId, iAnimationId);
            for (byte i = 0; i < iNumOfFrames; i++)
            {
                pAnimInfo.m_iTotalperiod += AnimationLibrary.getFrameDuration(iAnimationSetId, iAnimationId, i);
            }


            return pAnimInfo;
        }

        /// <summary>
        /// Goes back to frame 0 but does not change m_bPlay.
        /// </summary>
        public void Reset(elvevioAnimationLibrary AnimationLibrary)
        {
            this.m_iAnimationFrameDuration = AnimationLibrary.getFrameDuration(m_iAnimationSetId, m_iAnimationId, 0);
            this.m_iAnimationFrame = 0;
        }

        /// <summary>
        /// Must match Save: 4 bytes plus 2 ints, 12 bytes in all.
        /// </summary>
        public void SaveSize(ref uint iSize)
        {
            iSize += sizeof(byte);  //m_bPlay
            iSize += sizeof(byte);  //m_iAnimationSetId
            iSize += sizeof(byte);  //m_iAnimationId
            iSize += sizeof(byte);  //m_iAnimationFrame
            iSize += sizeof(int);   //m_iAnimationFrameDuration
            iSize += sizeof(int);   //m_iTotalperiod
            iSize += sizeof(byte);  //m_playType
        }

        public void Save(FileIO pFile)
        {
            pFile.writeBool(m_bPlay);
            pFile.writeByte(m_iAnimationSetId);
            pFile.writeByte(m_iAnimationId);
            pFile.writeByte(m_iAnimationFrame);
            pFile.writeInt((uint)m_iAnimationFrameDuration);
            pFile.writeInt((uint)m_iTotalperiod);
            pFile.writeByte((byte)m_playType);
        }

        public void Load(FileIO pFile)
        {
            m_bPlay = pFile.readBool();
            m_iAnimationSetId = pFile.readByte();
            m_iAnimationId = pFile.readByte();
            m_iAnimationFrame = pFile.readByte();
            m_iAnimationFrameDuration = (int)pFile.readInt();
            m_iTotalperiod = (int)pFile.readInt();
            m_playType = (ePlayType)pFile.readByte();
        }

    };//end class
}//end namespace
