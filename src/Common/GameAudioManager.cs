using UnityEngine;

namespace Dig.Common
{
    /// <summary>
    /// Plays the menu and game sounds while sounds are on, and one music track at a time while
    /// music is on. The clip arrays are indexed by the enums. A track asked for while music is off
    /// is remembered and starts when music is turned on.
    /// </summary>
    public class GameAudioManager : MonoBehaviour
    {
        public enum MenuSoundEffect { Button, ButtonSmall, ButtonPage, GetDiamonds, Upgrade }
        public enum GameSoundEffect { WaveTextWhoosh }
        public enum MusicTrack { Menu, Credits }

        public AudioSource SoundSource;
        public AudioSource MusicSource;
        public AudioClip[] MenuSounds;
        public AudioClip[] GameSounds;
        public AudioClip[] MusicTracks;

        private MusicTrack? currentTrack = null;
        private bool trackStarted = false;
        private float musicVolume = 1f;
        private float fadeSpeed = 0f;

        private void Awake()
        {
            musicVolume = MusicSource.volume;
        }

        private void Update()
        {
            if (fadeSpeed > 0f)
            {
                // Unscaled, so the music still fades while the game is paused.
                MusicSource.volume -= fadeSpeed * Time.unscaledDeltaTime;
                if (MusicSource.volume <= 0f)
                {
                    MusicSource.volume = 0f;
                    MusicSource.Stop();
                    fadeSpeed = 0f;
                }
            }
        }

        public void PlayMenuSound(MenuSoundEffect effect)
        {
            if (Utils.playerData.PlaySounds)
                SoundSource.PlayOneShot(MenuSounds[(int)effect]);
        }

        public void PlayGameSound(GameSoundEffect effect)
        {
            if (Utils.playerData.PlaySounds)
                SoundSource.PlayOneShot(GameSounds[(int)effect]);
        }

        public void PlayMusic(MusicTrack track)
        {
            currentTrack = track;
            trackStarted = false;
            if (Utils.playerData.PlayMusic)
                StartTrack();
        }

        /// <summary>Lowers the music by speed (of full volume 1) a second, then stops it.</summary>
        public void FadeOutMusic(float speed)
        {
            fadeSpeed = speed;
        }

        public void PauseMusic()
        {
            MusicSource.Pause();
        }

        public void UnpauseMusic()
        {
            if (!Utils.playerData.PlayMusic)
                return;
            if (!trackStarted && currentTrack != null)
                StartTrack();
            else
                MusicSource.UnPause();
        }

        public void PauseMusicOnAppExit()
        {
            MusicSource.Pause();
        }

        public void UnpauseMusicOnAppEntry()
        {
            if (Utils.playerData.PlayMusic)
                MusicSource.UnPause();
        }

        private void StartTrack()
        {
            fadeSpeed = 0f;
            MusicSource.clip = MusicTracks[(int)currentTrack];
            MusicSource.loop = true;
            MusicSource.volume = musicVolume;
            MusicSource.Play();
            trackStarted = true;
        }
    }
}
