/*
 * Holds the description of one sound: its format, its file name, its loaded SoundEffect and
 * playing instance, plus counters and flags for the code that manages it. New objects come from
 * createInstance, because the parameterless constructor is private, or from the copy constructor,
 * which carries over only the format and the file name.
 */
#region Using Statements

using Microsoft.Xna.Framework.Audio;
#endregion
#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
#endregion

namespace Escape
{
    /**
    * Base class which encapsulates audio wav, mp3, midi etc
    */
    public class AudioObject
    {
        #region Constructor
        private AudioObject()
        {
        }

        #endregion

        #region Create
        /**
        * Create instance of AudioObject object
        */
        public static AudioObject createInstance()
        {
            AudioObject pInst = new AudioObject();
            if (pInst == null)
            {
                return null;
            }
            return pInst;
        }

        #endregion

        #region Copy Constructor

        /**
        * Copies the audio type and filename of another instance
        */
        public AudioObject(AudioObject copy)
        {
            // Only the type and the filename are copied. The effect, instance, reference count, ID
            // and flags keep their defaults, so a copy starts with no loaded sound and is
            // inactive.
            m_iType = copy.m_iType;
            setFilename(copy.m_pFilename);
        }
       
        #endregion
        #region Variables

        private string m_pFilename;
        public AudioType m_iType;
        public SoundEffect m_pSoundEffect;
        public SoundEffectInstance m_pSoundEffectInstance;
        public int m_iSoundRefCount;
        public uint m_iSoundID;
        public bool m_bActive;
        public bool m_bLoop;
        public bool m_bLevelSpecific;
        #endregion

        #region Operations

        public string getFilename()
        {
            return m_pFilename;
        }

        public void setFilename(string value)
        {
            m_pFilename = value;
        }
#endregion


        #region Enumerations
        public enum AudioType
        {
            /// <summary>
            /// UNKNOWN is 0, so a field of this type that was never assigned, such as m_iType on a
            /// new object, reads as UNKNOWN.
            /// </summary>
            UNKNOWN = 0,
            WAV,
            MP3,
            MIDI,
            OGG
        }

        #endregion
    }
}
