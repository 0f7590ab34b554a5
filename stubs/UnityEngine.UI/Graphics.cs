// Stand-in for UnityEngine.UI's graphics: Graphic, Image, RawImage, Text, and the mesh data (UIVertex,
// VertexHelper). Nothing is drawn; a dirty graphic rebuilds its vertex list once a frame and hands it to
// the mesh effects on its object, as Unity's canvas update does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }
}

namespace UnityEngine.UI
{
    /// <summary>Vertices and triangles of one graphic while its mesh is built.</summary>
    public class VertexHelper
    {
        readonly List<UIVertex> _verts = new List<UIVertex>();
        readonly List<int> _indices = new List<int>();

        public void Clear() { _verts.Clear(); _indices.Clear(); }
        public void AddVert(UIVertex v) { _verts.Add(v); }
        public void AddTriangle(int idx0, int idx1, int idx2) { _indices.Add(idx0); _indices.Add(idx1); _indices.Add(idx2); }

        /// <summary>One vertex per triangle corner, in triangle order.</summary>
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int i in _indices) stream.Add(_verts[i]);
        }

        /// <summary>Adds a stream of triangles (three vertices each).</summary>
        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            if (verts == null) return;
            int start = _verts.Count;
            _verts.AddRange(verts);
            for (int i = 0; i + 2 < verts.Count; i += 3) AddTriangle(start + i, start + i + 1, start + i + 2);
        }

        /// <summary>A quad of the rect in the given colour: four vertices and two triangles.</summary>
        internal void AddQuad(Rect r, Color32 color)
        {
            int start = _verts.Count;
            AddVert(new UIVertex { position = new Vector3(r.xMin, r.yMin), color = color });
            AddVert(new UIVertex { position = new Vector3(r.xMin, r.yMax), color = color });
            AddVert(new UIVertex { position = new Vector3(r.xMax, r.yMax), color = color });
            AddVert(new UIVertex { position = new Vector3(r.xMax, r.yMin), color = color });
            AddTriangle(start, start + 1, start + 2);
            AddTriangle(start + 2, start + 3, start);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        static readonly List<Graphic> _dirty = new List<Graphic>();

        static Graphic()
        {
            Player.AfterUpdateHooks.Add(RebuildDirty);
            Player.ResetHooks.Add(_dirty.Clear);
        }

        [SerializeField] Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); }
        }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public virtual void SetVerticesDirty()
        {
            if (!_dirty.Contains(this)) _dirty.Add(this);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetVerticesDirty();
        }

        protected override void OnDisable()
        {
            _dirty.Remove(this);
            base.OnDisable();
        }

        /// <summary>Fills the mesh: by default one quad over the rect in the graphic's colour.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            if (rectTransform != null) vh.AddQuad(rectTransform.rect, color);
        }

        static void RebuildDirty()
        {
            Graphic[] pending = _dirty.ToArray();
            _dirty.Clear();
            foreach (Graphic g in pending)
                if (!g.destroyed && g.gameObject != null && g.gameObject.inScene && g.IsActive()) g.Rebuild();
        }

        void Rebuild()
        {
            var vh = new VertexHelper();
            try
            {
                OnPopulateMesh(vh);
                foreach (BaseMeshEffect effect in GetComponents<BaseMeshEffect>()) effect.ModifyMesh(vh);
            }
            catch (Exception e) { Player.ReportException(e); }
        }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { if (m_Sprite == value) return; m_Sprite = value; SetVerticesDirty(); }
        }

        /// <summary>Sizes the rect to the sprite's pixel size (at the canvas's default 100 pixels per unit).</summary>
        public void SetNativeSize()
        {
            if (m_Sprite == null || rectTransform == null) return;
            float ppu = m_Sprite.pixelsPerUnit / 100f;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(m_Sprite.rect.width / ppu, m_Sprite.rect.height / ppu);
            SetVerticesDirty();
        }
    }

    public class RawImage : Graphic
    {
        [SerializeField] Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { if (m_Texture == value) return; m_Texture = value; SetVerticesDirty(); }
        }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize = 14;

        /// <summary>Never null: setting null or "" leaves an empty string, as in Unity.</summary>
        public virtual string text
        {
            get { return m_Text ?? ""; }
            set
            {
                string v = value ?? "";
                if (v == (m_Text ?? "")) return;
                m_Text = v;
                SetVerticesDirty();
            }
        }

        public Font font
        {
            get { return m_Font; }
            set { if (m_Font == value) return; m_Font = value; SetVerticesDirty(); }
        }

        /// <summary>One quad per visible character, half the font size wide, left to right, one row per line.</summary>
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            if (rectTransform == null) return;
            Rect r = rectTransform.rect;
            float w = m_FontSize * 0.5f, h = m_FontSize;
            float x = r.xMin, y = r.yMax - h;
            foreach (char ch in text)
            {
                if (ch == '\n') { x = r.xMin; y -= h; continue; }
                if (!char.IsWhiteSpace(ch)) vh.AddQuad(new Rect(x, y, w, h), color);
                x += w;
            }
        }
    }
}
