// Stand-in for Unity Standard Assets' CrossPlatformInputManager (UnityStandardAssets.CrossPlatformInput):
// virtual axes and buttons read the same values the host sets for Input (Player.SetAxis, Player.SetButton).
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        public static float GetAxis(string name) { return Input.GetAxis(name); }
    }
}
