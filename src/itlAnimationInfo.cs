/*
 * Tracks an animation together with the sprite set and sprite it currently shows. The file factory
 * reads the play flag, ids and play type but leaves frame and durations at zero. The bare factory
 * leaves every animation field at zero until Init. Update then advances the frame through the
 * library, which returns the sprite set id and writes the sprite id by reference.
 */
using Microsoft.Xna.Framework;
using ELVEVIO;

namespace Escape
{
    //=======================================================================================================
    //itlAnimationInfo
    //This class holds information identifying the current sprite to use
    //=======================================================================================================
    public class itlAnimationInfo : elvevioAnimationInfo
    {
        public byte iSpriteSetId;				//Which sprite set to use
        public byte iSpriteId;					//The sprite to get

        private itlAnimationInfo()
        {
            // iSpriteId stays 255 until the first Update writes it; Init and the file factory set
            // only iSpriteSetId.
            iSpriteId = 255;
            iSpriteSetId = 255;
        }

        public static itlAnimationInfo createInstance(FileIO pFile, elvevioAnimationLibrary pLibrary)
        {
            itlAnimationInfo pAnimationInfo = new itlAnimationInfo();

            pAnimationInfo.m_bPlay = pFile.readBool();
            // Ids are stored as ints and narrowed to bytes, keeping only the low 8 bits: 300 would
            // become 44.
            pAnimationInfo.m_iAnimationSetId = (byte)pFile.readInt();
            pAnimationInfo.m_iAnimationId = (byte)pFile.readInt();
            pAnimationInfo.m_playType = (elvevioAnimationInfo.ePlayType)pFile.readByte();
            pAnimationInfo.m_pAnimationLibrary = pLibrary;
            pAnimationInfo.iSpriteSetId = pLibrary.getSpriteSetId(pAnimationInfo.m_iAnimationSetId);

            return pAnimationInfo;
        }

        public static itlAnimationInfo createInstance(elvevioAnimationLibrary pLibrary)
        {
            itlAnimationInfo pAnimationInfo = new itlAnimationInfo();

            pAnimationInfo.m_pAnimationLibrary = pLibrary;

            return pAnimationInfo;
        }
        //----------------------------------------------------------------------
        public void Update()
        {
            // Advances by the fixed TargetElapsedTime, not measured time, using its Milliseconds
            // part: a 33 ms step passes 33.
            iSpriteSetId = (byte)m_pAnimationLibrary.updateFrame((uint)MainApp.getInstance.TargetElapsedTime.Milliseconds, this,
                ref iSpriteId);
        }//end method

        //----------------------------------------------------------------------
        public void Init(byte animationSet, byte animationId, ePlayType playType)
        {
            m_bPlay = true;
            m_iAnimationFrame = 0;
            m_iAnimationFrameDuration = 0;
            m_iAnimationSetId = animationSet;
            m_iAnimationId = animationId;
            m_playType = playType;
            iSpriteSetId = m_pAnimationLibrary.getSpriteSetId(m_iAnimationSetId);
        }//end method

        //----------------------------------------------------------------------
        public byte getSpriteId()
        {
            return m_pAnimationLibrary.getSpriteId(m_iAnimationSetId, m_iAnimationId, m_iAnimationFrame, 0);
        }

    };//end class
}//end namespace
