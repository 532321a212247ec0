// Stand-in for Unity (Camera module): Camera with real projection maths (perspective and orthographic) over Screen's size; renders nothing. Not the real engine.
using System;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    /// <summary>
    /// Camera.main: the cached main camera while it is alive, enabled and active; else the first live camera tagged
    /// "MainCamera" (else one named "Main Camera", else any live camera); else a stand-in "Main Camera" created in the active scene at (0, 1, -10) looking along +Z
    /// (Unity's default camera), perspective, 60 degrees.
    /// </summary>
    public class Camera : Behaviour
    {
        static Camera _main;

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; } = -1f;
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public int pixelWidth => targetTexture != null ? targetTexture.width : Math.Max(1, (int)(Screen.width * rect.width));
        public int pixelHeight => targetTexture != null ? targetTexture.height : Math.Max(1, (int)(Screen.height * rect.height));
        public Rect pixelRect => new Rect(0f, 0f, pixelWidth, pixelHeight);
        public float aspect { get => _aspect ?? (float)pixelWidth / pixelHeight; set => _aspect = value; }
        float? _aspect;
        public void ResetAspect() => _aspect = null;

        public static Camera main
        {
            get
            {
                if (Usable(_main)) return _main;
                _main = null;
                Camera any = null;
                foreach (var c in Object.FindObjectsOfType<Camera>())
                {
                    if (!Usable(c)) continue;
                    if (c.CompareTag("MainCamera")) { _main = c; break; }
                    if (any == null || c.gameObject.name == "Main Camera" && any.gameObject.name != "Main Camera") any = c;
                }
                _main ??= any;
                if (_main == null)
                {
                    var go = new GameObject("Main Camera") { tag = "MainCamera" };
                    go.transform.position = new Vector3(0f, 1f, -10f);
                    _main = go.AddComponent<Camera>();
                }
                return _main;
            }
        }

        public static Camera current => main;
        public static int allCamerasCount => Object.FindObjectsOfType<Camera>().Length;

        static bool Usable(Camera c) => c != null && c.enabled && c.gameObject.activeInHierarchy && !c.gameObject.IsAsset;

        // Camera space here: x right, y up, z forward (distance in front of the camera).
        float TanHalf => MathF.Tan(fieldOfView * 0.5f * MathF.PI / 180f);

        Vector3 ToWorld(Vector3 cameraSpace) => transform.position + transform.rotation * cameraSpace;
        Vector3 ToCamera(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);

        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z);
        public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * pixelWidth, p.y * pixelHeight, p.z);

        public Ray ViewportPointToRay(Vector3 v)
        {
            float nx = v.x * 2f - 1f, ny = v.y * 2f - 1f;
            if (orthographic)
            {
                var o = ToWorld(new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, nearClipPlane));
                return new Ray(o, transform.rotation * Vector3.forward);
            }
            var dir = new Vector3(nx * TanHalf * aspect, ny * TanHalf, 1f);
            return new Ray(ToWorld(dir * nearClipPlane), transform.rotation * dir);
        }

        public Ray ScreenPointToRay(Vector3 pos) => ViewportPointToRay(ScreenToViewportPoint(pos));

        /// <summary>x, y in viewport units (0..1), z = distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var c = ToCamera(position);
            if (orthographic)
                return new Vector3((c.x / (orthographicSize * aspect) + 1f) * 0.5f, (c.y / orthographicSize + 1f) * 0.5f, c.z);
            float z = Math.Abs(c.z) < 1e-6f ? 1e-6f : c.z;
            return new Vector3((c.x / (z * TanHalf * aspect) + 1f) * 0.5f, (c.y / (z * TanHalf) + 1f) * 0.5f, c.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));

        /// <summary>v.z is the distance in front of the camera.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float nx = v.x * 2f - 1f, ny = v.y * 2f - 1f;
            if (orthographic) return ToWorld(new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, v.z));
            return ToWorld(new Vector3(nx * TanHalf * aspect * v.z, ny * TanHalf * v.z, v.z));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));

        public void Render() { }
    }
}
