// Stand-in for Unity's audio clips and sources: plain data, nothing is heard.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    /// <summary>Records what it was told to play: lastPlayed and playCount cover Play and PlayOneShot.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool playOnAwake = true;
        public bool isPlaying;
        public AudioClip lastPlayed;
        public int playCount;

        public void Play()
        {
            isPlaying = true;
            lastPlayed = clip;
            playCount++;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
            lastPlayed = clip;
            playCount++;
        }
    }
}
