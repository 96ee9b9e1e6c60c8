// Stand-in for the Unity engine's AudioClip and AudioSource: a named clip with no sound file, and a device that logs what it plays.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class AudioSource : Component
    {
        public void PlayOneShot(AudioClip clip)
        {
            Debug.Log("AudioSource plays " + clip.name);
        }
    }
}
