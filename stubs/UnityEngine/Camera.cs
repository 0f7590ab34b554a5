// Stand-in for UnityEngine.Camera: the projection and view math (orthographic or perspective) from the
// transform, the size and the screen or target texture; Render and the per-frame render pass draw nothing
// but send OnPreCull/OnPreRender/OnPostRender to the camera's scripts.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float depth;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture;

        [NonSerialized] Matrix4x4? _projection;

        static Camera() { ComponentLoop.Ensure(); }

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                    foreach (Camera c in go.GetComponents<Camera>())
                        if (c.enabled) return c;
                return null;
            }
        }

        float TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        float TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        public Rect pixelRect
        {
            get { return new Rect(rect.x * TargetWidth, rect.y * TargetHeight, rect.width * TargetWidth, rect.height * TargetHeight); }
        }

        public float aspect
        {
            get
            {
                Rect r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
        }

        /// <summary>World to camera space: Unity's camera looks down -Z of its own space, ignoring scale.</summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Invert(Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one));
            }
        }
        public Matrix4x4 cameraToWorldMatrix { get { return Invert(worldToCameraMatrix); } }
        public void ResetWorldToCameraMatrix() { }

        /// <summary>The OpenGL-style projection made from the camera's settings, unless one was set.</summary>
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (_projection.HasValue) return _projection.Value;
                var m = new Matrix4x4();
                float range = farClipPlane - nearClipPlane;
                if (orthographic)
                {
                    m.m00 = 1f / (orthographicSize * aspect);
                    m.m11 = 1f / orthographicSize;
                    m.m22 = -2f / range;
                    m.m23 = -(farClipPlane + nearClipPlane) / range;
                    m.m33 = 1f;
                }
                else
                {
                    float f = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                    m.m00 = f / aspect;
                    m.m11 = f;
                    m.m22 = -(farClipPlane + nearClipPlane) / range;
                    m.m23 = -2f * farClipPlane * nearClipPlane / range;
                    m.m32 = -1f;
                }
                return m;
            }
            set { _projection = value; }
        }
        public void ResetProjectionMatrix() { _projection = null; }

        /// <summary>Viewport (0..1, 0..1) at z world units in front of the camera to a world point.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Matrix4x4 inverseProjection = Invert(projectionMatrix);
            float nx = position.x * 2f - 1f, ny = position.y * 2f - 1f;
            Vector3 near = Unproject(inverseProjection, nx, ny, -1f), far = Unproject(inverseProjection, nx, ny, 1f);
            // Camera space looks down -Z, so the wanted point lies where -z equals the given distance.
            float dz = far.z - near.z;
            float t = Mathf.Abs(dz) < 1e-8f ? 0f : (-position.z - near.z) / dz;
            Vector3 cameraPoint = near + (far - near) * t;
            return Mul(cameraToWorldMatrix, new Vector4(cameraPoint.x, cameraPoint.y, cameraPoint.z, 1f));
        }

        /// <summary>Renders once: nothing is drawn, but the camera's scripts get their render messages.</summary>
        public void Render() { SendRenderMessages(); }

        internal void SendRenderMessages()
        {
            foreach (string message in new[] { "OnPreCull", "OnPreRender", "OnPostRender" })
                foreach (MonoBehaviour mb in gameObject.components.OfType<MonoBehaviour>().ToArray())
                    if (mb.enabled && mb.awoken && !mb.destroyed) Player.Call(mb, message);
        }

        /// <summary>The per-frame render pass: every enabled camera on an active object, lowest depth first.</summary>
        internal static void RenderAll(Camera[] cameras)
        {
            foreach (Camera c in cameras.OrderBy(c => c.depth))
                if (!c.destroyed && c.enabled && c.gameObject.activeInHierarchy) c.SendRenderMessages();
        }

        static Vector3 Unproject(Matrix4x4 inverseProjection, float x, float y, float z)
        {
            Vector4 p = Mul4(inverseProjection, new Vector4(x, y, z, 1f));
            return Mathf.Abs(p.w) < 1e-8f ? new Vector3(p.x, p.y, p.z) : new Vector3(p.x / p.w, p.y / p.w, p.z / p.w);
        }

        static Vector4 Mul4(Matrix4x4 m, Vector4 v)
        {
            return new Vector4(
                m.m00 * v.x + m.m01 * v.y + m.m02 * v.z + m.m03 * v.w,
                m.m10 * v.x + m.m11 * v.y + m.m12 * v.z + m.m13 * v.w,
                m.m20 * v.x + m.m21 * v.y + m.m22 * v.z + m.m23 * v.w,
                m.m30 * v.x + m.m31 * v.y + m.m32 * v.z + m.m33 * v.w);
        }

        static Vector3 Mul(Matrix4x4 m, Vector4 v)
        {
            Vector4 p = Mul4(m, v);
            return new Vector3(p.x, p.y, p.z);
        }

        /// <summary>General 4x4 inverse by Gauss-Jordan elimination; a singular matrix gives zero.</summary>
        static Matrix4x4 Invert(Matrix4x4 m)
        {
            var a = new float[4, 8];
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++) { a[r, c] = m[r, c]; a[r, c + 4] = r == c ? 1f : 0f; }
            for (int col = 0; col < 4; col++)
            {
                int pivot = col;
                for (int r = col + 1; r < 4; r++) if (Mathf.Abs(a[r, col]) > Mathf.Abs(a[pivot, col])) pivot = r;
                if (Mathf.Abs(a[pivot, col]) < 1e-12f) return Matrix4x4.zero;
                for (int c = 0; c < 8; c++) { float tmp = a[col, c]; a[col, c] = a[pivot, c]; a[pivot, c] = tmp; }
                float d = a[col, col];
                for (int c = 0; c < 8; c++) a[col, c] /= d;
                for (int r = 0; r < 4; r++)
                {
                    if (r == col) continue;
                    float f = a[r, col];
                    if (f != 0f) for (int c = 0; c < 8; c++) a[r, c] -= f * a[col, c];
                }
            }
            var inv = new Matrix4x4();
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++) inv[r, c] = a[r, c + 4];
            return inv;
        }
    }
}
