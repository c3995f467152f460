// Stand-in for the Unity components the game holds without reaching into them: Camera,
// ParticleSystem (Play and Stop kept as a flag), BoxCollider2D, and AudioSource/AudioClip as far
// as the game's audio manager needs (what plays, at what volume, paused or not).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
    }

    public class BoxCollider2D : Component
    {
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    /// <summary>A blank placeholder: the game ships no sounds here.</summary>
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;

        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public AudioClip lastOneShot { get; private set; }

        public void Play()
        {
            isPlaying = true;
            isPaused = false;
        }

        public void Stop()
        {
            isPlaying = false;
            isPaused = false;
        }

        public void Pause()
        {
            if (isPlaying)
                isPaused = true;
        }

        public void UnPause()
        {
            isPaused = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
            lastOneShot = clip;
        }
    }
}
