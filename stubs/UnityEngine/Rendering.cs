// Stand-in for Unity's renderers (Renderer, SpriteRenderer, MeshRenderer, TrailRenderer,
// ParticleSystemRenderer), MeshFilter, TextMesh and GL: they keep what the game sets and draw nothing.
using System;

namespace UnityEngine
{
    /// <summary>A Component, not a Behaviour, as in Unity; enabled is its own property.</summary>
    public class Renderer : Component
    {
        bool _enabled = true;
        Material _sharedMaterial;
        [NonSerialized] bool _ownsMaterial;

        public bool enabled { get { return _enabled; } set { _enabled = value; } }
        public string sortingLayerName = "Default";
        public int sortingOrder;

        /// <summary>The shared material; a renderer given none uses a default one, as Unity's do.</summary>
        public Material sharedMaterial
        {
            get { return _sharedMaterial ?? (_sharedMaterial = new Material { name = "Default-Material" }); }
            set { _sharedMaterial = value; _ownsMaterial = false; }
        }

        /// <summary>The first read gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (!_ownsMaterial || _sharedMaterial == null)
                {
                    Material shared = sharedMaterial;
                    _sharedMaterial = new Material(shared) { name = shared.name + " (Instance)" };
                    _ownsMaterial = true;
                }
                return _sharedMaterial;
            }
            set { _sharedMaterial = value; _ownsMaterial = true; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }

    public class MeshFilter : Component { }

    /// <summary>3D text: the text is kept; the MeshRenderer beside it holds the sorting values.</summary>
    public class TextMesh : Component
    {
        public string text = "";
    }

    public static class GL
    {
        public static bool invertCulling { get; set; }
    }
}
