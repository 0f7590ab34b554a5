// Host-side UI input for the headless player: a tap (Click) on a UI object, sent as the pointer events
// Unity's input module would send for a touch on that object.
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class Player
    {
        /// <summary>
        /// Taps the object: pointer enter, down, up, click and exit go to its handlers (down and click to
        /// the object or its nearest parent that handles them). A Button's onClick runs only when the
        /// object is active, not behind a CanvasGroup that blocks raycasts, and the button is enabled and
        /// interactable. Returns whether the click reached a handler that took it.
        /// </summary>
        public static bool Click(GameObject go)
        {
            if (!Reachable(go)) return false;
            PointerEventData e = NewPointer(go, ScreenPoint(go));
            Press(go, e);
            return Release(go, e);
        }

        static bool Reachable(GameObject go)
        {
            return go != null && go.inScene && go.activeInHierarchy && CanvasGroup.Allows(go, false);
        }

        static PointerEventData NewPointer(GameObject go, Vector2 position)
        {
            return new PointerEventData(EventSystem.current)
            {
                position = position, pressPosition = position, button = PointerEventData.InputButton.Left,
                eligibleForClick = true
            };
        }

        /// <summary>Where the object's pivot is on screen: world units are screen pixels on an overlay canvas.</summary>
        static Vector2 ScreenPoint(GameObject go) { return go.transform.position; }

        static void Press(GameObject go, PointerEventData e)
        {
            e.pointerEnter = go;
            UIEvents.ExecuteUpwards<IPointerEnterHandler>(go, h => h.OnPointerEnter(e));
            GameObject pressed = UIEvents.ExecuteHierarchy<IPointerDownHandler>(go, h => h.OnPointerDown(e));
            e.pointerPress = pressed ?? UIEvents.GetHandler<IPointerClickHandler>(go);
        }

        /// <summary>Up to the pressed object, a click when it is still the click handler, exit.</summary>
        static bool Release(GameObject go, PointerEventData e)
        {
            bool clicked = false;
            if (e.pointerPress != null) UIEvents.Execute<IPointerUpHandler>(e.pointerPress, h => h.OnPointerUp(e));
            GameObject clickTarget = UIEvents.GetHandler<IPointerClickHandler>(go);
            if (e.pointerPress != null && e.pointerPress == clickTarget && e.eligibleForClick)
            {
                clicked = true;
                foreach (Button b in clickTarget.GetComponents<Button>())
                    if (b.isActiveAndEnabled && !b.AcceptsClick) clicked = false;
                UIEvents.Execute<IPointerClickHandler>(clickTarget, h => h.OnPointerClick(e));
            }
            e.pointerPress = null;
            if (e.pointerEnter != null) UIEvents.ExecuteUpwards<IPointerExitHandler>(e.pointerEnter, h => h.OnPointerExit(e));
            e.pointerEnter = null;
            return clicked;
        }
    }
}
