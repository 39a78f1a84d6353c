// Stand-in for Unity 5's MovieTexture: a texture that plays for its duration in scaled time
// (Time.time), with Play/Pause/Stop and the movie's sound as an AudioClip of the same length.
// No frames are decoded: the picture is the blank placeholder texture.
namespace UnityEngine
{
    public sealed class MovieTexture : Texture
    {
        private float m_Duration;
        private AudioClip m_AudioClip;
        private bool playing;
        private double playStart;     // Time.time at which position 0 was (while playing)
        private double position;      // seconds played, kept while paused or stopped

        private MovieTexture()
        {
        }

        // test-facing: a movie of the given length in seconds, its sound a clip of that length
        public MovieTexture(string name, float duration)
        {
            this.name = name;
            m_Duration = duration;
            m_AudioClip = AudioClip.OfLength(name, duration);
        }

        public float duration { get { return m_Duration; } }

        public AudioClip audioClip { get { return m_AudioClip; } }

        public bool isPlaying
        {
            get { return playing && Time.timeAsDouble - playStart < m_Duration; }
        }

        // resumes from where it was paused; a movie that has played to its end starts again
        public void Play()
        {
            if (isPlaying)
            {
                return;
            }
            double at = playing ? Time.timeAsDouble - playStart : position;
            if (at >= m_Duration)
            {
                at = 0.0;
            }
            position = at;
            playStart = Time.timeAsDouble - at;
            playing = true;
        }

        public void Pause()
        {
            if (!playing)
            {
                return;
            }
            position = System.Math.Min(Time.timeAsDouble - playStart, m_Duration);
            playing = false;
        }

        public void Stop()
        {
            playing = false;
            position = 0.0;
        }
    }
}
