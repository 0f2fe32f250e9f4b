// Stand-in for Unity's audio types (AudioSource, AudioClip, UnityEngine.Audio's mixer); a plain stand-in, not Unity.
// Nothing is heard: a source only records what it was told to play, and for how long it plays.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        private int sampleCount;
        private float seconds;

        public int samples
        {
            get { return this.sampleCount; }
        }

        public float length
        {
            get { return this.seconds; }
        }
    }

    public class AudioSource : Behaviour
    {
        private bool playing;
        private float startTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public float time { get; set; }
        public int timeSamples { get; set; }

        /// <summary>True from Play until Stop, or until a clip that does not loop has run its length of game time.</summary>
        public bool isPlaying
        {
            get
            {
                if (this.playing && !this.loop && this.clip != null && Time.time - this.startTime > this.clip.length)
                {
                    this.playing = false;
                }
                return this.playing;
            }
        }

        public void Play()
        {
            this.playing = true;
            this.startTime = Time.time - this.time;
        }

        public void Stop()
        {
            this.playing = false;
            this.time = 0f;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object
    {
        public void TransitionTo(float timeToReach)
        {
        }
    }

    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, AudioMixerSnapshot> snapshots = new Dictionary<string, AudioMixerSnapshot>();

        public bool SetFloat(string name, float value)
        {
            this.floats[name] = value;
            return true;
        }

        /// <summary>Every name has a snapshot here: the stand-in mixer has no asset that could lack one.</summary>
        public AudioMixerSnapshot FindSnapshot(string name)
        {
            AudioMixerSnapshot snapshot;
            if (!this.snapshots.TryGetValue(name, out snapshot))
            {
                snapshot = new AudioMixerSnapshot();
                snapshot.name = name;
                this.snapshots[name] = snapshot;
            }
            return snapshot;
        }
    }
}
