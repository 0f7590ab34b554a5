// Stand-in for UnityEngine.UI.ScrollRect: dragging moves the content, releasing lets it coast with
// inertia, and elastic or clamped movement keeps it over the view; velocity is measured each frame.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike Unity's ScrollRect, this stub implements no IScrollHandler, so scroll-wheel input
    /// never moves the content. It also has no scrollbars, no normalizedPosition and no
    /// onValueChanged event.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        /// <summary>
        /// These settings have no public properties here. Unity exposes them as horizontal,
        /// vertical, movementType, elasticity, inertia and decelerationRate.
        /// </summary>
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] float m_Elasticity = 0.1f;
        [SerializeField] bool m_Inertia = true;
        [SerializeField] float m_DecelerationRate = 0.135f;

        [NonSerialized] Vector2 _velocity;
        [NonSerialized] bool _dragging;
        [NonSerialized] Vector2 _pointerStartLocal, _contentStart, _prevPosition;

        /// <summary>
        /// Both content and velocity are read-only in this stub, while in Unity's ScrollRect both
        /// can also be set.
        /// </summary>
        public RectTransform content { get { return m_Content; } }
        public Vector2 velocity { get { return _velocity; } }
        public void StopMovement() { _velocity = Vector2.zero; }

        RectTransform viewRect { get { return m_Viewport != null ? m_Viewport : transform as RectTransform; } }

        protected override void OnDisable()
        {
            _dragging = false;
            _velocity = Vector2.zero;
            base.OnDisable();
        }

        /// <summary>
        /// Unity's ScrollRect zeroes the velocity in OnInitializePotentialDrag when a left press
        /// begins. This stub has no such method, so content that is still coasting enters a new
        /// drag with its old velocity.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            _pointerStartLocal = LocalCursor(eventData.position);
            _contentStart = m_Content.anchoredPosition;
            _dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            Vector2 position = _contentStart + (LocalCursor(eventData.position) - _pointerStartLocal);
            Vector2 offset = CalculateOffset(position - m_Content.anchoredPosition);
            position += offset;
            if (m_MovementType == MovementType.Elastic)
            {
                Rect view = viewRect.rect;
                if (offset.x != 0f) position.x -= RubberDelta(offset.x, view.width);
                if (offset.y != 0f) position.y -= RubberDelta(offset.y, view.height);
            }
            SetContentPosition(position);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            _dragging = false;
        }

        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            float dt = Time.unscaledDeltaTime;
            Vector2 offset = CalculateOffset(Vector2.zero);
            if (!_dragging && (offset != Vector2.zero || _velocity != Vector2.zero))
            {
                Vector2 position = m_Content.anchoredPosition;
                for (int axis = 0; axis < 2; axis++)
                {
                    if (m_MovementType == MovementType.Elastic && offset[axis] != 0f)
                    {
                        float speed = _velocity[axis];
                        position[axis] = Mathf.SmoothDamp(position[axis], position[axis] + offset[axis], ref speed, m_Elasticity, Mathf.Infinity, dt);
                        _velocity[axis] = speed;
                    }
                    else if (m_Inertia)
                    {
                        _velocity[axis] *= Mathf.Pow(m_DecelerationRate, dt);
                        if (Mathf.Abs(_velocity[axis]) < 1f) _velocity[axis] = 0f;
                        position[axis] += _velocity[axis] * dt;
                    }
                    else _velocity[axis] = 0f;
                }
                if (_velocity != Vector2.zero)
                {
                    if (m_MovementType == MovementType.Clamped) position += CalculateOffset(position - m_Content.anchoredPosition);
                    SetContentPosition(position);
                }
            }
            if (_dragging && m_Inertia)
            {
                Vector2 measured = (m_Content.anchoredPosition - _prevPosition) / dt;
                _velocity = Vector2.Lerp(_velocity, measured, dt * 10f);
            }
            _prevPosition = m_Content.anchoredPosition;
        }

        void SetContentPosition(Vector2 position)
        {
            Vector2 current = m_Content.anchoredPosition;
            if (!m_Horizontal) position.x = current.x;
            if (!m_Vertical) position.y = current.y;
            if (position != current) m_Content.anchoredPosition = position;
        }

        /// <summary>The screen point in the view's local space. Screen pixels are taken as world units,
        /// which is what a root overlay canvas (sized and centred on the screen) makes them.</summary>
        Vector2 LocalCursor(Vector2 screen)
        {
            RectTransform view = viewRect;
            return view.InverseTransformPoint(new Vector3(screen.x, screen.y, view.position.z));
        }

        /// <summary>How far the content, moved by delta, must shift to cover the view again.</summary>
        Vector2 CalculateOffset(Vector2 delta)
        {
            if (m_MovementType == MovementType.Unrestricted) return Vector2.zero;
            RectTransform view = viewRect;
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = new Vector2(float.MinValue, float.MinValue);
            foreach (Vector3 c in corners)
            {
                Vector3 p = view.InverseTransformPoint(c);
                min = Vector2.Min(min, p);
                max = Vector2.Max(max, p);
            }
            min += delta; max += delta;
            Rect v = view.rect;
            Vector2 offset = Vector2.zero;
            if (m_Horizontal) offset.x = AxisOffset(min.x, max.x, v.xMin, v.xMax, m_Content.pivot.x);
            if (m_Vertical) offset.y = AxisOffset(min.y, max.y, v.yMin, v.yMax, m_Content.pivot.y);
            return offset;
        }

        static float AxisOffset(float min, float max, float viewMin, float viewMax, float pivot)
        {
            // Content smaller than the view counts as view-sized, grown around its pivot.
            float extra = (viewMax - viewMin) - (max - min);
            if (extra > 0f) { min -= extra * pivot; max += extra * (1f - pivot); }
            if (min > viewMin) return viewMin - min;
            if (max < viewMax) return viewMax - max;
            return 0f;
        }

        static float RubberDelta(float overStretching, float viewSize)
        {
            if (viewSize == 0f) return 0f;
            return (1f - 1f / (Mathf.Abs(overStretching) * 0.55f / viewSize + 1f)) * viewSize * Mathf.Sign(overStretching);
        }
    }
}
