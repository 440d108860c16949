// Stand-in for the Unity engine: AudioSource, AudioListener and AudioClip, kept as records only (not Unity's code; only what the scripts call).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public static readonly List<AudioClip> played = new List<AudioClip>();
        public readonly List<AudioClip> playedClips = new List<AudioClip>();

        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }

        /// <summary>
        /// Only records the clip, in this source's list and in the static list shared by all
        /// sources, and ignores volumeScale, while Unity plays the clip at that volume.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip is null || !isActiveAndEnabled) return;
            playedClips.Add(clip);
            played.Add(clip);
        }
    }

    public class AudioListener : Behaviour
    {
    }

    public class AudioClip : Object
    {
        private float[] data;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => samples / (float)frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
        }

        public bool SetData(float[] data, int offsetSamples) => Copy(data, 0, this.data, offsetSamples * channels);
        public bool GetData(float[] data, int offsetSamples) => Copy(this.data, offsetSamples * channels, data, 0);

        private static bool Copy(float[] from, int fromIndex, float[] to, int toIndex)
        {
            int count = Math.Min(from.Length - fromIndex, to.Length - toIndex);
            if (count >= 0) Array.Copy(from, fromIndex, to, toIndex, count);
            return count >= 0;
        }
    }
}
