// Stand-in for UnityEngine.UI's layout: LayoutElement sizes and HorizontalLayoutGroup, which lines its
// active children up along x once a frame, as Unity's layout rebuild does before drawing.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] float m_PreferredWidth = -1f;
        [SerializeField] float m_PreferredHeight = -1f;

        /// <summary>-1 means not set.</summary>
        public virtual float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
        public virtual float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        static readonly List<LayoutGroup> _active = new List<LayoutGroup>();

        static LayoutGroup()
        {
            Player.AfterUpdateHooks.Add(LayoutAll);
            Player.ResetHooks.Add(_active.Clear);
        }

        protected RectTransform rectTransform { get { return transform as RectTransform; } }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!_active.Contains(this)) _active.Add(this);
        }

        protected override void OnDisable()
        {
            _active.Remove(this);
            base.OnDisable();
        }

        /// <summary>The active RectTransform children, in sibling order.</summary>
        protected List<RectTransform> LaidOutChildren()
        {
            var list = new List<RectTransform>();
            foreach (Transform child in transform)
            {
                var rt = child as RectTransform;
                if (rt != null && rt.gameObject.activeInHierarchy) list.Add(rt);
            }
            return list;
        }

        internal abstract void Arrange();

        static void LayoutAll()
        {
            _active.RemoveAll(g => g.destroyed);
            foreach (LayoutGroup g in _active.ToArray())
                if (g.gameObject.inScene && g.IsActive() && g.rectTransform != null) g.Arrange();
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] float m_Spacing;
        public float spacing { get { return m_Spacing; } }
    }

    /// <summary>Children are placed left to right from the left edge, spacing apart; a child with an
    /// enabled LayoutElement that sets a preferred width gets that width. Heights and y are left alone.</summary>
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override void Arrange()
        {
            float x = rectTransform.rect.xMin;
            foreach (RectTransform child in LaidOutChildren())
            {
                var le = child.GetComponent<LayoutElement>();
                if (le != null && le.isActiveAndEnabled && le.preferredWidth >= 0f)
                    child.sizeDelta = new Vector2(le.preferredWidth, child.sizeDelta.y);
                float w = child.sizeDelta.x;
                child.anchoredPosition = new Vector2(x + w * child.pivot.x, child.anchoredPosition.y);
                x += w + spacing;
            }
        }
    }
}
