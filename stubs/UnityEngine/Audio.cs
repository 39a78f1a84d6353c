// Stand-in for Unity's built-in audio: AudioClip (a name and a length) and AudioSource (clip,
// volume, pitch, Play/Stop/Pause/UnPause, PlayOneShot). No sound is played: a source counts as
// playing until its clip's length has passed in scaled time (Time.time; pitch does not change
// that), one-shots included, and a pause holds that clock.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private int m_Samples;
        private int m_Channels = 1;
        private int m_Frequency = 44100;

        private AudioClip()
        {
        }

        // seconds: samples over frequency
        public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }

        // test-facing: a clip of lengthSamples / frequency seconds (no sample data)
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (lengthSamples < 0 || channels <= 0 || frequency <= 0)
            {
                throw new ArgumentException("AudioClip.Create: lengthSamples must be >= 0, channels and frequency > 0");
            }
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.m_Samples = lengthSamples;
            clip.m_Channels = channels;
            clip.m_Frequency = frequency;
            return clip;
        }

        // a clip of the given length in seconds (used by other stand-ins, e.g. a movie's sound)
        internal static AudioClip OfLength(string name, float seconds)
        {
            const int frequency = 44100;
            return Create(name, (int)Math.Round(Math.Max(0f, seconds) * frequency), 1, frequency, false);
        }
    }

    public sealed class AudioSource : Behaviour
    {
        private AudioClip m_Clip;
        private bool clipPlaying;          // Play() was called and Stop() not since
        private double clipStart;          // Time.time at which the clip's playback started
        private double oneShotsEnd;        // Time.time at which the last one-shot ends
        private bool paused;
        private double pausedAt;           // Time.time when Pause() was called

        public AudioClip clip
        {
            get { return m_Clip; }
            set
            {
                if (value != m_Clip)
                {
                    clipPlaying = false; // a new clip does not carry on the old one's playback
                }
                m_Clip = value;
            }
        }

        public float volume { get; set; } = 1f;

        public float pitch { get; set; } = 1f;

        public bool isPlaying
        {
            get
            {
                if (paused)
                {
                    return false;
                }
                return ClipPlayingAt(Time.timeAsDouble) || Time.timeAsDouble < oneShotsEnd;
            }
        }

        public void Play()
        {
            paused = false;
            clipPlaying = true;
            clipStart = Time.timeAsDouble;
        }

        public void Stop()
        {
            clipPlaying = false;
            paused = false;
            oneShotsEnd = 0.0;
        }

        public void Pause()
        {
            if (paused)
            {
                return;
            }
            paused = true;
            pausedAt = Time.timeAsDouble;
        }

        public void UnPause()
        {
            if (!paused)
            {
                return;
            }
            double held = Time.timeAsDouble - pausedAt;
            clipStart += held;
            if (oneShotsEnd > pausedAt)
            {
                oneShotsEnd += held;
            }
            paused = false;
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        // the one-shot plays alongside the source's clip; volumeScale only scales its loudness
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
            {
                return;
            }
            double now = paused ? pausedAt : Time.timeAsDouble;
            oneShotsEnd = Math.Max(oneShotsEnd, now + clip.length);
        }

        private bool ClipPlayingAt(double now)
        {
            return clipPlaying && m_Clip != null && now - clipStart < m_Clip.length;
        }
    }
}
