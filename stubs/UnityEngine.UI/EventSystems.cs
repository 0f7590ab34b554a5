// Stand-in for UnityEngine.EventSystems: UIBehaviour, the EventSystem with its selection, the event data
// and the handler interfaces, and the dispatch that sends pointer events to handlers the way Unity does.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components: a MonoBehaviour whose messages subclasses override.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public InputButton button { get; set; }
        /// <summary>Screen position of the pointer, in pixels.</summary>
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public bool eligibleForClick { get; set; }
    }

    /// <summary>The scene's event system: keeps the selected object and sends select/deselect.</summary>
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> _systems = new List<EventSystem>();
        [NonSerialized] GameObject _selected;
        [NonSerialized] bool _selecting;

        static EventSystem() { Player.ResetHooks.Add(_systems.Clear); }

        /// <summary>The first enabled event system, as in Unity; null when the scene has none.</summary>
        public static EventSystem current
        {
            get { return _systems.Count > 0 ? _systems[0] : null; }
        }

        public GameObject currentSelectedGameObject { get { return _selected; } }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (_selecting)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            _selecting = true;
            try
            {
                if (selected == _selected) return;
                UIEvents.Execute<IDeselectHandler>(_selected, h => h.OnDeselect(pointer));
                _selected = selected;
                UIEvents.Execute<ISelectHandler>(_selected, h => h.OnSelect(pointer));
            }
            finally { _selecting = false; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!_systems.Contains(this)) _systems.Add(this);
        }

        protected override void OnDisable()
        {
            _systems.Remove(this);
            base.OnDisable();
        }
    }

    /// <summary>Sends an event to an object's handlers as Unity's ExecuteEvents does: only to enabled
    /// behaviours, each handler's exception logged without stopping the others.</summary>
    internal static class UIEvents
    {
        static List<T> Handlers<T>(GameObject go) where T : class, IEventSystemHandler
        {
            if (go == null || !go.activeInHierarchy) return new List<T>();
            return go.components
                .Where(c => !c.destroyed && c is T && (!(c is Behaviour) || ((Behaviour)c).isActiveAndEnabled))
                .Cast<T>().ToList();
        }

        /// <summary>Runs the event on every handler on the object; false when it has none.</summary>
        public static bool Execute<T>(GameObject go, Action<T> send) where T : class, IEventSystemHandler
        {
            List<T> handlers = Handlers<T>(go);
            foreach (T h in handlers)
            {
                try { send(h); }
                catch (Exception e) { Player.ReportException(e); }
            }
            return handlers.Count > 0;
        }

        /// <summary>The object itself or the nearest parent that has a handler for the event.</summary>
        public static GameObject GetHandler<T>(GameObject go) where T : class, IEventSystemHandler
        {
            for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }

        /// <summary>Sends the event to the nearest object (itself or up) that handles it, and returns that object.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject go, Action<T> send) where T : class, IEventSystemHandler
        {
            GameObject target = GetHandler<T>(go);
            if (target != null) Execute(target, send);
            return target;
        }

        /// <summary>Enter and exit go to the object and to each of its parents.</summary>
        public static void ExecuteUpwards<T>(GameObject go, Action<T> send) where T : class, IEventSystemHandler
        {
            var chain = new List<GameObject>();
            for (Transform t = go == null ? null : go.transform; t != null; t = t.parent) chain.Add(t.gameObject);
            foreach (GameObject g in chain) Execute(g, send);
        }
    }
}
