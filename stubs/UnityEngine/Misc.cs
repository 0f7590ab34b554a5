// Stand-in for AndroidJavaClass/AndroidJavaObject (no Java here), and the per-frame pass that runs the
// engine components which are not scripts: animators, particle systems, audio sources and cameras.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Runs once per frame from Player.AfterUpdateHooks (after Update and coroutines, before LateUpdate,
    /// where Unity updates animators): animators, then particles, audio, and the cameras' render pass.
    /// </summary>
    internal static class ComponentLoop
    {
        static bool _registered;

        internal static void Ensure()
        {
            if (_registered) return;
            _registered = true;
            Player.AfterUpdateHooks.Add(AfterUpdate);
            Player.ResetHooks.Add(Reset);
        }

        static void Reset()
        {
            GL.invertCulling = false;
            AudioListener.volume = 1f;
            AudioListener.pause = false;
            ParticleSystem.ResetRandom();
        }

        static void AfterUpdate()
        {
            var animators = new List<Animator>();
            var particles = new List<ParticleSystem>();
            var sources = new List<AudioSource>();
            var cameras = new List<Camera>();
            // Inactive objects are visited too, so that a component notices it was switched off.
            foreach (GameObject go in Player.SceneObjects())
                foreach (Component c in go.components.ToArray())
                {
                    if (c.destroyed) continue;
                    if (c is Animator) animators.Add((Animator)c);
                    else if (c is ParticleSystem) particles.Add((ParticleSystem)c);
                    else if (c is AudioSource) sources.Add((AudioSource)c);
                    else if (c is Camera) cameras.Add((Camera)c);
                }
            foreach (Animator a in animators) Run(a.Advance);
            foreach (ParticleSystem p in particles) Run(p.Advance);
            foreach (AudioSource s in sources) Run(s.Advance);
            Run(() => Camera.RenderAll(cameras.ToArray()));
        }

        static void Run(Action step)
        {
            try { step(); }
            catch (Exception e) { Player.ReportException(e); }
        }
    }

    /// <summary>
    /// There is no Java VM here: every Java object is an empty stand-in. Calls and fields answer the
    /// default of their type (0, false, null strings), and an empty stand-in object where an
    /// AndroidJavaObject is asked for, so that a chain of calls never fails.
    /// </summary>
    public class AndroidJavaObject
    {
        readonly string _className;

        public AndroidJavaObject(string className, params object[] args) { _className = className; }

        static T Answer<T>()
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject("java.lang.Object");
            return default(T);
        }

        public T Call<T>(string methodName, params object[] args) { return Answer<T>(); }
        public T GetStatic<T>(string fieldName) { return Answer<T>(); }
        public override string ToString() { return _className; }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
