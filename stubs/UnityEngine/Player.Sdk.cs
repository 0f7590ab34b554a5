// Part of the headless player used by the SDK stand-ins (store, ads, services): answers that the real
// SDKs deliver asynchronously are queued here and delivered on a later frame, after Update; the calls the
// service stand-ins receive are written to the log.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Player
    {
        class SdkCallback { public int frame; public Action action; }

        static readonly List<SdkCallback> _sdkCallbacks = new List<SdkCallback>();
        static bool _sdkHooked;

        /// <summary>Runs the action on the next frame (not the current one), after Update and coroutines.</summary>
        internal static void NextFrame(Action action)
        {
            if (!_sdkHooked)
            {
                _sdkHooked = true;
                AfterUpdateHooks.Add(RunSdkCallbacks);
                ResetHooks.Add(_sdkCallbacks.Clear);
            }
            _sdkCallbacks.Add(new SdkCallback { frame = Time.frameCount, action = action });
        }

        /// <summary>Writes one line to the log for a call that an SDK stand-in received.</summary>
        internal static void LogCall(string sdk, string call) { if (Log != null) Log.WriteLine(sdk + ": " + call); }

        static void RunSdkCallbacks()
        {
            // Callbacks queued while these run wait for the following frame.
            SdkCallback[] due = _sdkCallbacks.FindAll(c => c.frame < Time.frameCount).ToArray();
            foreach (SdkCallback c in due)
            {
                _sdkCallbacks.Remove(c);
                try { c.action(); }
                catch (Exception e) { ReportException(e); }
            }
        }
    }
}
