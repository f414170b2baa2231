// Stand-in for Unity's audio clips and sources: plain data, nothing is heard.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    /// <summary>Nothing is heard: Play, Stop and PlayOneShot do nothing.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool playOnAwake = true;

        public void Play()
        {
        }

        public void Stop()
        {
        }

        public void PlayOneShot(AudioClip clip)
        {
        }
    }
}
