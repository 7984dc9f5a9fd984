// Part of the engine stand-in: AudioClip, a named asset that is never played here.

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip()
        {
        }
    }
}
