// Stand-in for UnityEngine.UI.Selectable, Button and SpriteState: the selection state follows pointer
// and selection events and is handed to DoStateTransition, which subclasses override; a click invokes
// Button.onClick.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite;
        public Sprite pressedSprite;
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler,
        ISelectHandler, IDeselectHandler
    {
        protected enum SelectionState { Normal, Highlighted, Pressed, Disabled }

        [SerializeField] bool m_Interactable = true;
        [SerializeField] SpriteState m_SpriteState;
        [NonSerialized] SelectionState _state;
        [NonSerialized] bool _pointerInside, _pointerDown, _hasSelection;

        /// <summary>Sprites of the pressed, highlighted and disabled looks; kept, not drawn.</summary>
        public SpriteState spriteState { get { return m_SpriteState; } set { m_SpriteState = value; } }

        /// <summary>Turning it off drops the selection; either way the state transition runs, as in Unity.</summary>
        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                // Values written while a prefab is read are data, not a change the game makes.
                if (gameObject == null || gameObject.isPrefab) return;
                EventSystem es = EventSystem.current;
                if (!value && es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
                if (value) UpdateState();
                Transition(false);
            }
        }

        /// <summary>Interactable, and no CanvasGroup above (up to one that ignores its parents) forbids it.</summary>
        public virtual bool IsInteractable()
        {
            return m_Interactable && CanvasGroup.Allows(gameObject, true);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            _state = _hasSelection ? SelectionState.Highlighted : SelectionState.Normal;
            Transition(true);
        }

        protected override void OnDisable()
        {
            _pointerInside = _pointerDown = _hasSelection = false;
            base.OnDisable();
        }

        /// <summary>Unity fades colours, swaps sprites or triggers an animation here; nothing is drawn in
        /// this stand-in, so the base does nothing and subclasses add their own effects.</summary>
        protected virtual void DoStateTransition(SelectionState state, bool instant) { }

        void UpdateState()
        {
            if (_pointerDown && _pointerInside) _state = SelectionState.Pressed;
            else if (_hasSelection || _pointerInside) _state = SelectionState.Highlighted;
            else _state = SelectionState.Normal;
        }

        void Transition(bool instant)
        {
            SelectionState s = _state;
            if (IsActive() && !IsInteractable()) s = SelectionState.Disabled;
            DoStateTransition(s, instant);
        }

        void Evaluate()
        {
            if (!IsActive() || !IsInteractable()) return;
            UpdateState();
            Transition(false);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            // Pressing selects the object, as Unity's default (automatic) navigation does.
            if (IsInteractable() && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            _pointerDown = true;
            Evaluate();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            _pointerDown = false;
            Evaluate();
        }

        public virtual void OnPointerEnter(PointerEventData eventData) { _pointerInside = true; Evaluate(); }
        public virtual void OnPointerExit(PointerEventData eventData) { _pointerInside = false; Evaluate(); }
        public virtual void OnSelect(BaseEventData eventData) { _hasSelection = true; Evaluate(); }
        public virtual void OnDeselect(BaseEventData eventData) { _hasSelection = false; Evaluate(); }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        /// <summary>Whether a click now would invoke onClick.</summary>
        internal bool AcceptsClick { get { return IsActive() && IsInteractable(); } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (!AcceptsClick) return;
            m_OnClick.Invoke();
        }
    }
}
