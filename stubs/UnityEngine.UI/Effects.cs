// Stand-in for UnityEngine.UI's mesh effects: BaseMeshEffect and Shadow, which edit a graphic's vertices
// when it rebuilds.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class BaseMeshEffect : UIBehaviour
    {
        [NonSerialized] Graphic _graphic;

        /// <summary>The Graphic on the same object, whose mesh this effect edits.</summary>
        protected Graphic graphic
        {
            get { if (_graphic == null) _graphic = GetComponent<Graphic>(); return _graphic; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (graphic != null) graphic.SetVerticesDirty();
        }

        protected override void OnDisable()
        {
            if (graphic != null) graphic.SetVerticesDirty();
            base.OnDisable();
        }

        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Shadow : BaseMeshEffect
    {
        [SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField] Vector2 m_EffectDistance = new Vector2(1f, -1f);
        [SerializeField] bool m_UseGraphicAlpha = true;

        /// <summary>
        /// The effectColor, effectDistance and useGraphicAlpha properties have only getters in this
        /// stub. In Unity's Shadow they can also be set, and each setter marks the graphic's
        /// vertices dirty.
        /// </summary>
        public Color effectColor
        {
            get { return m_EffectColor; }
        }

        public Vector2 effectDistance
        {
            get { return m_EffectDistance; }
        }

        public bool useGraphicAlpha
        {
            get { return m_UseGraphicAlpha; }
        }

        /// <summary>Adds an offset, shadow-coloured copy of every triangle, drawn before the original.</summary>
        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive()) return;
            var verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);
            int count = verts.Count;
            for (int i = 0; i < count; i++)
            {
                UIVertex v = verts[i];
                verts.Add(v);
                v.position = v.position + new Vector3(m_EffectDistance.x, m_EffectDistance.y, 0f);
                Color32 c = m_EffectColor;
                if (m_UseGraphicAlpha) c.a = (byte)(c.a * verts[i].color.a / 255);
                v.color = c;
                verts[i] = v;
            }
            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);
        }
    }
}
