/*
 * Named sound-effect identifiers, passed as short values to the audio manager's PlaySound calls.
 */
namespace Escape
{
    class AudioConstants
    {
        public const short AUDIO_EFFECTS_SUCCESS = 0;
        public const short AUDIO_EFFECTS_JUMP = 1;
        public const short AUDIO_EFFECTS_CLICK = 2;
        public const short AUDIO_EFFECTS_FAIL = 3;

        public AudioConstants()
        {
        }
    }
}
