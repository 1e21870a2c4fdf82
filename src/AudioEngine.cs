/*
 * Plays audio clips by giving each one its own AudioSource component on a single persistent
 * object, and tracks the setups and sequences in play. A sequence runs as a coroutine that plays
 * its parts through the same per-clip path. Stopping only marks what matches: sources stop at once
 * and sequences get their stopped flag. Update then destroys finished sources and drops flagged
 * sequences, so the lists shrink only there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Belsadex.Bravetor.Core.Audio
{
    /// <summary>
    /// Plays voices, sounds and sequences through audio sources on its own object, and stops them
    /// by id or category.
    /// </summary>
    public class AudioEngine : MonoBehaviour
    {
        static AudioEngine m_instance;

        /// <summary>Whether clips come from the asset bundles. This program ships none, so clips
        /// load from Resources either way.</summary>
        public bool defaultFromBundle = true;

        List<AudioSetup> m_playing = new List<AudioSetup>();
        List<AudioSequence> m_sequences = new List<AudioSequence>();

        /// <summary>
        /// Created on first access, on a new object that survives scene loads; every later access
        /// returns that same component.
        /// </summary>
        public static AudioEngine instance
        {
            get
            {
                if (m_instance == null)
                {
                    GameObject go = new GameObject("AudioEngine");
                    DontDestroyOnLoad(go);
                    m_instance = go.AddComponent<AudioEngine>();
                }
                return m_instance;
            }
        }

        public static AudioSetup Voice(string path, string id)
        {
            return new AudioSetup(path, id);
        }

        public static AudioSetup Sound(string path)
        {
            // Sounds carry an empty id and the sound category, so among the stop methods only
            // StopAll reaches them.
            return new AudioSetup(path, string.Empty, ".mp3", AudioCategory.sound);
        }

        public static void StopAllVoices()
        {
            instance.Stop((category, id) => category == AudioCategory.voice);
        }

        public static void StopVoice(string id)
        {
            instance.Stop((category, voiceId) => category == AudioCategory.voice && voiceId == id);
        }

        public static void StopAll()
        {
            instance.Stop((category, id) => true);
        }

        /// <summary>
        /// Each call adds a fresh source, so the same clip can overlap itself; a source that isn't
        /// playing, as with a missing clip, is removed by the following Update.
        /// </summary>
        internal void Play(AudioSetup setup, bool loop)
        {
            setup.source = gameObject.AddComponent<AudioSource>();
            setup.source.clip = setup.GetClip();
            setup.source.loop = loop;
            setup.source.Play();
            m_playing.Add(setup);

            Debug.Log("Audio " + setup.id + ": " + (setup.source.clip != null ? setup.source.clip.name : setup.path));
        }

        internal void Play(AudioSequence sequence)
        {
            m_sequences.Add(sequence);
            StartCoroutine(sequence.Run());
        }

        /// <summary>
        /// The clip a sequence is playing sits in the playing list as a setup of its own, so it
        /// stops only if its own category and id match.
        /// </summary>
        void Stop(Func<AudioCategory, string, bool> match)
        {
            foreach (AudioSetup setup in m_playing)
            {
                if (match(setup.category, setup.id))
                {
                    setup.source.Stop();
                }
            }

            foreach (AudioSequence sequence in m_sequences)
            {
                sequence.stopped |= match(sequence.category, sequence.id);
            }
        }

        void Update()
        {
            // FindAll gives a copy to iterate, since removing from m_playing while iterating it
            // would throw.
            foreach (AudioSetup setup in m_playing.FindAll(s => !s.source.isPlaying))
            {
                Destroy(setup.source);
                m_playing.Remove(setup);
            }
            m_sequences.RemoveAll(s => s.stopped);
        }
    }
}
