// Stand-in for UnityEngine.Canvas, CanvasGroup and RenderMode, and UnityEngine.UI.GraphicRaycaster:
// sorting and group values are kept; a root screen-space canvas is sized to the screen each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        static readonly List<Canvas> _all = new List<Canvas>();

        static Canvas() { Player.AfterUpdateHooks.Add(DriveRootCanvases); }
        public Canvas() { _all.Add(this); }

        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera;
        public bool overrideSorting;
        public int sortingOrder;
        public string sortingLayerName = "Default";

        internal bool isRootCanvas
        {
            get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; }
        }

        /// <summary>Unity drives the RectTransform of a root screen-space canvas: screen-sized, and for an
        /// overlay canvas centred on the screen so that its world units are screen pixels.</summary>
        static void DriveRootCanvases()
        {
            _all.RemoveAll(c => c.destroyed);
            foreach (Canvas c in _all.ToArray())
            {
                if (c.gameObject == null || !c.gameObject.inScene || !c.isActiveAndEnabled) continue;
                if (c.renderMode == RenderMode.WorldSpace || !c.isRootCanvas) continue;
                var rt = c.transform as RectTransform;
                if (rt == null) continue;
                rt.sizeDelta = new Vector2(Screen.width, Screen.height);
                if (c.renderMode == RenderMode.ScreenSpaceOverlay)
                    rt.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
            }
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>Screen pixels to the rect's local space; a screen-space canvas has world units equal to pixels.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = cam == null ? (Vector3)screenPoint : cam.ViewportToWorldPoint(new Vector3(screenPoint.x / Screen.width, screenPoint.y / Screen.height, 0f));
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }

    public sealed class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;

        /// <summary>Walks the groups from the object up, stopping after one that ignores its parents.</summary>
        internal static bool Allows(GameObject go, bool interaction)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (CanvasGroup g in t.gameObject.GetComponents<CanvasGroup>())
                {
                    if (interaction ? !g.interactable : !g.blocksRaycasts) return false;
                    if (g.ignoreParentGroups) stop = true;
                }
                if (stop) break;
            }
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>Marks a canvas as clickable. No raycast is made: Player.Click and the host's swipe address
    /// objects directly.</summary>
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : EventSystems.UIBehaviour
    {
    }
}
