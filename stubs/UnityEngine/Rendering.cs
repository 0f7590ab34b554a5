// Stand-in for Unity's renderers (Renderer, SpriteRenderer, MeshRenderer, TrailRenderer,
// ParticleSystemRenderer), MeshFilter/Mesh, TextMesh and GL: they keep what the game sets and draw nothing.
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

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public bool flipY;

        /// <summary>The sprite's bounds placed by the transform (axis-aligned around the rotated box).</summary>
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return new Bounds(transform.position, Vector3.zero);
                Bounds local = sprite.bounds;
                var world = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
                for (int i = 0; i < 4; i++)
                {
                    var corner = new Vector3(i % 2 == 0 ? local.min.x : local.max.x, i < 2 ? local.min.y : local.max.y, 0f);
                    world.Encapsulate(transform.TransformPoint(corner));
                }
                return world;
            }
        }
    }

    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }

    public class Mesh : Object { }

    public class MeshFilter : Component
    {
        public Mesh mesh = new Mesh();
        public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
    }

    /// <summary>3D text: the text is kept; the MeshRenderer beside it holds the sorting values.</summary>
    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public static class GL
    {
        public static bool invertCulling { get; set; }
    }
}
