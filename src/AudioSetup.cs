using UnityEngine;

namespace Belsadex.Bravetor.Core.Audio
{
    public enum AudioCategory
    {
        voice,
        sound
    }

    public enum AudioFormat
    {
        mp3,
        wav
    }

    /// <summary>
    /// One clip to play, found by its path in Resources or set directly, with an id and a category
    /// by which it can be stopped. A missing clip plays nothing and lasts 0 s.
    /// </summary>
    public class AudioSetup
    {
        internal string path;
        internal string id;
        internal AudioCategory category;
        internal AudioSource source;

        AudioClip m_clip;

        public AudioSetup(string path, string id) : this(path, id, ".mp3", AudioCategory.voice)
        {
        }

        /// <summary>Resources finds a clip by its path alone, so the extension only names the file's kind.</summary>
        public AudioSetup(string path, string id, string extension, AudioCategory category)
        {
            this.path = path;
            this.id = id;
            this.category = category;
        }

        public AudioSetup SetID(string id)
        {
            this.id = id;
            return this;
        }

        public void SetClip(AudioClip clip)
        {
            m_clip = clip;
        }

        public AudioSetup SetFormat(AudioFormat format)
        {
            return this;
        }

        public void Play(bool loop)
        {
            AudioEngine.instance.Play(this, loop);
        }

        public float GetLength()
        {
            AudioClip clip = GetClip();
            return clip != null ? clip.length : 0;
        }

        internal AudioClip GetClip()
        {
            if (m_clip == null && !string.IsNullOrEmpty(path))
            {
                m_clip = Resources.Load<AudioClip>(path);
            }
            return m_clip;
        }
    }
}
