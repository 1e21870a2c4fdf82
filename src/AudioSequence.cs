/*
 * Holds clips with their delays and plays them in order as a coroutine started by the audio
 * engine, which drops the sequence once its stopped flag is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Belsadex.Bravetor.Core.Audio
{
    /// <summary>
    /// Clips played one after the other, each after its delay.
    /// </summary>
    public class AudioSequence
    {
        internal string id;
        internal AudioCategory category;
        internal bool stopped;

        List<KeyValuePair<AudioSetup, float>> m_parts = new List<KeyValuePair<AudioSetup, float>>();

        public AudioSequence(string id, AudioCategory category)
        {
            this.id = id;
            this.category = category;
        }

        public void Add(AudioSetup setup, float delay)
        {
            m_parts.Add(new KeyValuePair<AudioSetup, float>(setup, delay));
        }

        public void Play()
        {
            AudioEngine.instance.Play(this);
        }

        /// <summary>
        /// Sum of every delay and clip length: 0.5 s before a 2 s clip and 1 s before a 3 s clip
        /// give 6.5 s.
        /// </summary>
        public float GetLength()
        {
            float length = 0;
            foreach (var part in m_parts)
            {
                length += part.Value + part.Key.GetLength();
            }
            return length;
        }

        internal IEnumerator Run()
        {
            foreach (var part in m_parts)
            {
                if (part.Value > 0)
                {
                    yield return new WaitForSeconds(part.Value);
                }

                // The flag is read only after a delay, so a stop that comes during a clip still
                // waits out the next part's delay.
                if (stopped)
                {
                    yield break;
                }

                part.Key.Play(false);
                yield return new WaitForSeconds(part.Key.GetLength());
            }
            stopped = true;
        }
    }
}
