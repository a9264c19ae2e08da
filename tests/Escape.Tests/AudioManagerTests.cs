using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using ELVEVIO;
using Escape;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace Escape.Tests
{
    /// <summary>
    /// Runs need a sound device: ALSOFT_DRIVERS=null gives OpenAL's null output.
    /// </summary>
    public class AudioManagerTests
    {
        private const string ARCHIVE = "audio_test";
        private static readonly string[] g_pSounds = { "t_success.wav", "t_jump.wav", "t_click.wav", "t_fail.wav", "t_music.wav" };

        /// <summary>
        /// Writes tiny WAVs under Content/ and a gameaudio.dat listing them (four effects, then
        /// the music) into an archive of our own, then creates a manager from it.
        /// </summary>
        private static itlAudioManager createManager()
        {
            string sDir = Path.Combine(AppContext.BaseDirectory, "Content");
            Directory.CreateDirectory(sDir);
            foreach (string sName in g_pSounds)
            {
                File.WriteAllBytes(Path.Combine(sDir, sName), tone(22050));
            }

            FileIO pEntry = FileIO.createInstance(256);
            pEntry.writeByte((byte)g_pSounds.Length);
            for (int i = 0; i < g_pSounds.Length; ++i)
            {
                pEntry.writeByte((byte)(i == g_pSounds.Length - 1 ? 1 : 0));
                pEntry.writeString(g_pSounds[i]);
            }
            byte[] pData = pEntry.getBuffer();

            FileIO pArchive = FileIO.createInstance(512);
            foreach (byte b in new byte[] { (byte)'I', (byte)'G', (byte)'L', 1, 1 }) pArchive.writeByte(b);
            pArchive.writeInt(1);
            pArchive.writeInt(pak.PAK_gameaudio_dat);
            pArchive.writeInt(5 + 4 + 12);
            pArchive.writeInt((uint)pData.Length);
            foreach (byte b in pData) pArchive.writeByte(b);
            File.WriteAllBytes(Path.Combine(sDir, ARCHIVE), pArchive.getBuffer());

            return itlAudioManager.createInstance(pak.PAK_gameaudio_dat, ARCHIVE);
        }

        /// <summary>A 16-bit mono tone at 22050 Hz.</summary>
        private static byte[] tone(int iSamples)
        {
            MemoryStream pStream = new MemoryStream();
            BinaryWriter pWriter = new BinaryWriter(pStream);
            pWriter.Write(Encoding.ASCII.GetBytes("RIFF"));
            pWriter.Write(36 + iSamples * 2);
            pWriter.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            pWriter.Write(16);
            pWriter.Write((short)1);
            pWriter.Write((short)1);
            pWriter.Write(22050);
            pWriter.Write(22050 * 2);
            pWriter.Write((short)2);
            pWriter.Write((short)16);
            pWriter.Write(Encoding.ASCII.GetBytes("data"));
            pWriter.Write(iSamples * 2);
            for (int i = 0; i < iSamples; ++i)
            {
                pWriter.Write((short)(Math.Sin(i * 0.1) * 8000));
            }
            return pStream.ToArray();
        }

        private static SoundEffectInstance effect(itlAudioManager pManager, int index)
        {
            List<AudioObject> pEffects = (List<AudioObject>)typeof(itlAudioManager)
                .GetField("m_pEffects", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pManager);
            return pEffects[index].m_pSoundEffectInstance;
        }

        private static SoundEffectInstance music(itlAudioManager pManager)
        {
            return ((AudioObject)typeof(itlAudioManager)
                .GetField("m_pMusic", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pManager)).m_pSoundEffectInstance;
        }

        [Fact]
        public void SoundOptionSurvivesARestart()
        {
            itlAudioManager pManager = createManager();
            pManager.setSoundOption(itlAudioManager.eSoundOption.AUDIO_NONE);
            pManager.saveSoundOptions();
            Assert.Equal(itlAudioManager.eSoundOption.AUDIO_NONE, createManager().getSoundOption());

            pManager.setSoundOption(itlAudioManager.eSoundOption.AUDIO_MUSIC_GAME);
            pManager.saveSoundOptions();
            Assert.Equal(itlAudioManager.eSoundOption.AUDIO_MUSIC_GAME, createManager().getSoundOption());
        }

        [Fact]
        public void SoundsPlayOnlyWithGameAudio()
        {
            itlAudioManager pManager = createManager();
            pManager.setSoundOption(itlAudioManager.eSoundOption.AUDIO_NONE);
            pManager.PlaySound(AudioConstants.AUDIO_EFFECTS_JUMP);
            pManager.initFadeInMusic();
            pManager.Update();
            Assert.Equal(SoundState.Stopped, effect(pManager, AudioConstants.AUDIO_EFFECTS_JUMP).State);
            Assert.Equal(SoundState.Stopped, music(pManager).State);

            pManager.setSoundOption(itlAudioManager.eSoundOption.AUDIO_MUSIC_GAME);
            pManager.PlaySound(AudioConstants.AUDIO_EFFECTS_JUMP);
            pManager.Update();
            Assert.Equal(SoundState.Playing, effect(pManager, AudioConstants.AUDIO_EFFECTS_JUMP).State);
            Assert.Equal(SoundState.Stopped, effect(pManager, AudioConstants.AUDIO_EFFECTS_CLICK).State);
            Assert.Equal(SoundState.Playing, music(pManager).State);

            pManager.StopAllSounds(false);
            Assert.Equal(SoundState.Stopped, effect(pManager, AudioConstants.AUDIO_EFFECTS_JUMP).State);
            Assert.Equal(SoundState.Stopped, music(pManager).State);
        }

        [Fact]
        public void MusicFadesInAndOutOverUpdates()
        {
            itlAudioManager pManager = createManager();
            pManager.setSoundOption(itlAudioManager.eSoundOption.AUDIO_MUSIC_GAME);
            pManager.initFadeInMusic();
            pManager.Update();
            float fVolume = music(pManager).Volume;
            for (int i = 0; i < 5; ++i)
            {
                pManager.Update();
            }
            Assert.True(music(pManager).Volume > fVolume);
            for (int i = 0; i < 100; ++i)
            {
                pManager.Update();
            }
            Assert.Equal(1f, music(pManager).Volume);

            pManager.initFadeOutMusic();
            pManager.Update();
            Assert.True(music(pManager).Volume < 1f);
            for (int i = 0; i < 100; ++i)
            {
                pManager.Update();
            }
            Assert.Equal(0f, music(pManager).Volume);
            Assert.NotEqual(SoundState.Playing, music(pManager).State);
            pManager.StopAllSounds(false);
        }
    }
}
