// Stand-in for the legacy (pre-5.5) UnityEngine.ParticleSystem: a plain particle list. Emission adds
// particles (emissionRate per second while playing, or Emit(n)); they move with their velocity, age
// with game time and die after their lifetime. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace { Local, World, Custom }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            /// <summary>Degrees.</summary>
            public float rotation { get; set; }
            public float angularVelocity { get; }
            /// <summary>Seconds left to live; a particle at zero or below dies on the next step.</summary>
            public float lifetime { get; set; }
            public float startLifetime { get; set; }
            public float startSize { get; set; }
            public Color32 startColor { get; set; }
        }

        /// <summary>A view on its system, as in Unity: writing through a copy changes the system.</summary>
        public struct EmissionModule
        {
            readonly ParticleSystem _system;
            internal EmissionModule(ParticleSystem system) { _system = system; }
            public bool enabled
            {
                get { return _system != null && _system.enableEmission; }
                set { if (_system != null) _system.enableEmission = value; }
            }
        }

        // Inspector values (Unity's defaults).
        float _duration = 5f;
        public float duration { get { return _duration; } }
        public bool loop = true;
        public bool playOnAwake = true;
        public bool enableEmission = true;
        public float emissionRate = 10f;
        public float startLifetime = 5f;
        public float startSpeed = 5f;
        public float startSize = 1f;
        public Color startColor = Color.white;
        public int maxParticles = 1000;
        public ParticleSystemSimulationSpace simulationSpace = ParticleSystemSimulationSpace.Local;

        [NonSerialized] readonly List<Particle> _particles = new List<Particle>();
        [NonSerialized] bool _playing, _paused, _emitting, _live;
        [NonSerialized] float _time, _toEmit;

        static System.Random _random = new System.Random(1);

        static ParticleSystem() { ComponentLoop.Ensure(); }

        internal static void ResetRandom() { _random = new System.Random(1); }

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public bool isPlaying { get { Sync(); return _playing && !_paused; } }

        IEnumerable<ParticleSystem> Family(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true).AsEnumerable() : new[] { this };
        }

        public void Play() { Play(true); }
        public void Play(bool withChildren) { foreach (ParticleSystem p in Family(withChildren)) p.PlayThis(); }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { foreach (ParticleSystem p in Family(withChildren)) p.StopThis(); }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { foreach (ParticleSystem p in Family(withChildren)) { p.Sync(); p._particles.Clear(); } }

        /// <summary>True while playing or while particles are left (in children too by default).</summary>
        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem p in Family(withChildren))
            {
                p.Sync();
                if ((p._playing && p._emitting) || p._particles.Count > 0) return true;
            }
            return false;
        }

        /// <summary>Emits count particles at once, whether or not the system is playing (not while its object is off).</summary>
        public void Emit(int count)
        {
            Sync();
            if (!_live) return;
            for (int i = 0; i < count; i++) EmitOne();
        }

        /// <summary>Copies the live particles into the array; answers how many were copied.</summary>
        public int GetParticles(Particle[] particles)
        {
            Sync();
            int n = Math.Min(particles.Length, _particles.Count);
            for (int i = 0; i < n; i++) particles[i] = _particles[i];
            return n;
        }

        /// <summary>Replaces the live particles with the first size entries of the array.</summary>
        public void SetParticles(Particle[] particles, int size)
        {
            Sync();
            _particles.Clear();
            for (int i = 0; i < Math.Min(size, particles.Length) && _particles.Count < maxParticles; i++) _particles.Add(particles[i]);
        }

        void PlayThis()
        {
            Sync();
            if (!_live) return;
            if (_paused) { _paused = false; return; }
            if (_playing) return;
            _playing = true;
            _emitting = true;
            _time = 0f;
            _toEmit = 0f;
        }

        void StopThis()
        {
            Sync();
            _playing = _paused = _emitting = false;
            _time = 0f;
        }

        /// <summary>
        /// Notices activation changes as Unity would see them on enable/disable: an object that becomes
        /// active plays when playOnAwake is set; one that becomes inactive stops and loses its particles.
        /// </summary>
        void Sync()
        {
            bool live = gameObject != null && gameObject.inScene && gameObject.activeInHierarchy;
            if (live == _live) return;
            _live = live;
            if (live) { if (playOnAwake) PlayThis(); }
            else { StopThis(); _particles.Clear(); }
        }

        void EmitOne()
        {
            if (_particles.Count >= maxParticles) return;
            bool world = simulationSpace == ParticleSystemSimulationSpace.World;
            // Unity's default shape: a 25 degree cone around the emitter's forward axis.
            float spread = 25f * Mathf.Deg2Rad * (float)_random.NextDouble(), around = 2f * Mathf.PI * (float)_random.NextDouble();
            var direction = new Vector3(Mathf.Sin(spread) * Mathf.Cos(around), Mathf.Sin(spread) * Mathf.Sin(around), Mathf.Cos(spread));
            if (world) direction = transform.rotation * direction;
            _particles.Add(new Particle
            {
                position = world ? transform.position : Vector3.zero,
                velocity = direction * startSpeed,
                lifetime = startLifetime,
                startLifetime = startLifetime,
                startSize = startSize,
                startColor = startColor
            });
        }

        /// <summary>One frame of simulation on scaled game time (called after Update).</summary>
        internal void Advance()
        {
            Sync();
            if (!_live || _paused) return;
            float dt = Time.deltaTime;
            for (int i = _particles.Count - 1; i >= 0; i--)
            {
                Particle p = _particles[i];
                p.lifetime -= dt;
                if (p.lifetime <= 0f) { _particles.RemoveAt(i); continue; }
                p.position += p.velocity * dt;
                p.rotation += p.angularVelocity * dt;
                _particles[i] = p;
            }
            if (!_playing) return;
            if (_emitting)
            {
                _time += dt;
                if (enableEmission)
                {
                    _toEmit += emissionRate * dt;
                    for (; _toEmit >= 1f; _toEmit -= 1f) EmitOne();
                }
                if (_time >= duration)
                {
                    if (loop) _time -= duration;
                    else _emitting = false;
                }
            }
            // A system that has finished emitting plays on until its last particle has died.
            if (!_emitting && _particles.Count == 0) _playing = false;
        }
    }
}
