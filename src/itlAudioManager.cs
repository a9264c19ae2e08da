using System.Collections.Generic;
using System.Text;
using ELVEVIO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Escape {
    /// <summary>
    /// Plays the sound effects (indices: AudioConstants) and the looped game music listed in
    /// gameaudio.dat, fades the music around level loads and keeps the player's sound option in
    /// escape_sound.dat. Nothing plays unless the option is AUDIO_MUSIC_GAME.
    /// </summary>
    public class itlAudioManager {
        public enum eSoundOption {
            AUDIO_NONE,
            AUDIO_MUSIC_GAME,
            AUDIO_MUSIC_IPOD
        }

        private const string g_szSoundOptionFile = "escape_sound.dat";
        // Volume change per Update: at 35 updates a second a fade takes about 0.6 s.
        private const float FADE_STEP = 0.05f;

        private List<AudioObject> m_pEffects = new List<AudioObject>();
        private AudioObject m_pMusic;
        private eSoundOption m_eSoundOption = eSoundOption.AUDIO_MUSIC_GAME;
        // The music starts silent and waits for the first fade in.
        private float m_fMusicVolume = 0f;
        private float m_fFadeStep = 0f;

        private itlAudioManager() {
        }

        /// <summary>
        /// gameaudio.dat: u8 n; n x { u8 type (0 effect, 1 music); u8 length; ASCII name of a WAV
        /// under Content/ }. Null when the entry is missing. The saved sound option, if any, is
        /// read back here.
        /// </summary>
        public static itlAudioManager createInstance(uint iHash, string pszArchive) {
            elvevioInputStream pStream = elvevioInputStream.createInstance(iHash, pszArchive);
            if (pStream == null) {
                return null;
            }
            itlAudioManager pManager = new itlAudioManager();
            int count = pStream.readByte();
            for (int i = 0; i < count; ++i) {
                byte iType = pStream.readByte();
                byte[] pName = new byte[pStream.readByte()];
                for (int c = 0; c < pName.Length; ++c) {
                    pName[c] = pStream.readByte();
                }
                AudioObject pSound = AudioObject.createInstance();
                pSound.m_iType = AudioObject.AudioType.WAV;
                pSound.setFilename(Encoding.ASCII.GetString(pName));
                using (System.IO.Stream pWav = TitleContainer.OpenStream("Content/" + pSound.getFilename())) {
                    pSound.m_pSoundEffect = SoundEffect.FromStream(pWav);
                }
                pSound.m_pSoundEffectInstance = pSound.m_pSoundEffect.CreateInstance();
                if (iType == 1) {
                    pSound.m_bLoop = true;
                    pSound.m_pSoundEffectInstance.IsLooped = true;
                    pManager.m_pMusic = pSound;
                } else {
                    pSound.m_iSoundID = (uint)pManager.m_pEffects.Count;
                    pManager.m_pEffects.Add(pSound);
                }
            }

            FileIO pFile = FileIO.createInstance(g_szSoundOptionFile);
            if (pFile != null) {
                pManager.m_eSoundOption = (eSoundOption)pFile.readByte();
                FileIO.close(pFile);
            }
            return pManager;
        }

        /// <summary>
        /// Called every frame: moves the music volume one fade step, pauses the music once it is
        /// silent and plays it again when it is audible; stops it when the option is not game music.
        /// </summary>
        public void Update() {
            if (m_pMusic == null) {
                return;
            }
            SoundEffectInstance pMusic = m_pMusic.m_pSoundEffectInstance;
            if (m_eSoundOption != eSoundOption.AUDIO_MUSIC_GAME) {
                if (pMusic.State != SoundState.Stopped) {
                    pMusic.Stop();
                }
                return;
            }
            m_fMusicVolume = MathHelper.Clamp(m_fMusicVolume + m_fFadeStep, 0f, 1f);
            pMusic.Volume = m_fMusicVolume;
            if (m_fMusicVolume == 0f) {
                if (pMusic.State == SoundState.Playing) {
                    pMusic.Pause();
                }
            } else if (pMusic.State == SoundState.Paused) {
                pMusic.Resume();
            } else if (pMusic.State == SoundState.Stopped) {
                pMusic.Play();
            }
        }

        /// <summary>
        /// Plays the effect from its start, cutting short the same effect still playing.
        /// </summary>
        public void PlaySound(int index) {
            if (m_eSoundOption != eSoundOption.AUDIO_MUSIC_GAME) {
                return;
            }
            SoundEffectInstance pInstance = m_pEffects[index].m_pSoundEffectInstance;
            pInstance.Stop();
            pInstance.Play();
        }

        /// <summary>
        /// Stops every effect, and the music too unless bEffectsOnly (a level swap keeps the
        /// music, which fades out and in around it).
        /// </summary>
        public void StopAllSounds(bool bEffectsOnly) {
            foreach (AudioObject pSound in m_pEffects) {
                pSound.m_pSoundEffectInstance.Stop();
            }
            if (!bEffectsOnly && m_pMusic != null) {
                m_pMusic.m_pSoundEffectInstance.Stop();
            }
        }

        /// <summary>
        /// Resumes the effects that were paused.
        /// </summary>
        public void UnPauseSounds() {
            foreach (AudioObject pSound in m_pEffects) {
                if (pSound.m_pSoundEffectInstance.State == SoundState.Paused) {
                    pSound.m_pSoundEffectInstance.Resume();
                }
            }
        }

        public void initFadeInMusic() {
            m_fFadeStep = FADE_STEP;
        }

        public void initFadeOutMusic() {
            m_fFadeStep = -FADE_STEP;
        }

        public eSoundOption getSoundOption() {
            return m_eSoundOption;
        }

        public void setSoundOption(eSoundOption eOption) {
            m_eSoundOption = eOption;
        }

        public void saveSoundOptions() {
            FileIO pFile = FileIO.createInstance(1, g_szSoundOptionFile);
            pFile.writeByte((byte)m_eSoundOption);
            FileIO.close(pFile);
        }
    }
}
