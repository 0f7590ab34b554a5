// Stand-in for UnityEngine.AudioSource and AudioListener: no sound is played, but a source keeps its
// settings and plays in time: it is playing from Play until clip.length / |pitch| seconds of real time
// have passed (unless it loops), Stop, or its object is switched off.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        float _volume = 1f;
        float _pitch = 1f;
        float _panStereo;
        public bool loop;
        public bool playOnAwake = true;
        public AudioMixerGroup outputAudioMixerGroup;

        [NonSerialized] bool _playing, _paused, _live;
        [NonSerialized] float _time, _delay;
        /// <summary>Seconds left of each PlayOneShot sound.</summary>
        [NonSerialized] readonly List<float> _oneShots = new List<float>();

        static AudioSource() { ComponentLoop.Ensure(); }

        public float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }
        public float pitch { get { return _pitch; } set { _pitch = Mathf.Clamp(value, -3f, 3f); } }
        public float panStereo { get { return _panStereo; } set { _panStereo = Mathf.Clamp(value, -1f, 1f); } }

        /// <summary>True while the clip (or a one-shot) is playing; false while paused.</summary>
        public bool isPlaying { get { Sync(); return (_playing && !_paused) || _oneShots.Count > 0; } }

        public void Play()
        {
            Sync();
            if (clip == null || !_live) return;
            _playing = true;
            _paused = false;
            _time = 0f;
            _delay = 0f;
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            Sync();
            if (clip == null || !_live) return;
            _oneShots.Add(clip.length);
        }

        public void Stop()
        {
            Sync();
            _playing = _paused = false;
            _time = _delay = 0f;
            _oneShots.Clear();
        }

        /// <summary>
        /// Notices enable/disable as Unity does: a source that comes on plays its clip when playOnAwake
        /// is set; one that goes off stops.
        /// </summary>
        void Sync()
        {
            bool live = enabled && gameObject != null && gameObject.inScene && gameObject.activeInHierarchy;
            if (live == _live) return;
            _live = live;
            if (live) { if (playOnAwake) Play(); }
            else { _playing = _paused = false; _time = _delay = 0f; _oneShots.Clear(); }
        }

        /// <summary>One frame of playback; audio runs on real time, whatever Time.timeScale is.</summary>
        internal void Advance()
        {
            Sync();
            if (!_live || AudioListener.pause) return;
            float dt = Time.unscaledDeltaTime, rate = Mathf.Abs(_pitch);
            for (int i = _oneShots.Count - 1; i >= 0; i--)
            {
                _oneShots[i] -= dt * rate;
                if (_oneShots[i] <= 0f) _oneShots.RemoveAt(i);
            }
            if (!_playing || _paused) return;
            if (_delay > 0f) { _delay -= dt; return; }
            _time += dt * rate;
            float length = clip == null ? 0f : clip.length;
            if (_time < length) return;
            if (loop && length > 0f) _time %= length;
            else { _playing = false; _time = 0f; }
        }
    }

    public class AudioListener : Behaviour
    {
        static float _volume = 1f;
        public static float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }
        public static bool pause { get; set; }
    }
}
