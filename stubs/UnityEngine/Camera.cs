// Stand-in for Unity's engine part "camera" (UnityEngine.Camera; engine not available here), written for this project:
// the perspective projection between world, viewport and screen points, from the camera's transform and field of view.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> all = new List<Camera>();
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] float m_NearClipPlane = 0.3f;
        [SerializeField] float m_FarClipPlane = 1000f;
        [SerializeField] CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        [SerializeField] Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        float m_Aspect = -1f;

        internal override void EngineAttached() => all.Add(this);
        internal static void Reset() => all.Clear();

        // The first enabled camera, on an active object, tagged "MainCamera".
        public static Camera main
        {
            get
            {
                all.RemoveAll(c => c.destroyed);
                foreach (var c in all)
                    if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = Math.Clamp(value, 1e-5f, 179f); }
        public float nearClipPlane { get => m_NearClipPlane; set => m_NearClipPlane = value; }
        public float farClipPlane { get => m_FarClipPlane; set => m_FarClipPlane = value; }
        public CameraClearFlags clearFlags { get => m_ClearFlags; set => m_ClearFlags = value; }
        public Color backgroundColor { get => m_BackgroundColor; set => m_BackgroundColor = value; }
        public float aspect { get => m_Aspect > 0 ? m_Aspect : (float)Screen.width / Screen.height; set => m_Aspect = value; }
        public void ResetAspect() => m_Aspect = -1f;
        /// <summary>
        /// Always the screen size here; Unity gives the size of the camera's own pixel rect, which
        /// its viewport rect or target texture can make smaller.
        /// </summary>
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        float TanHalf => MathF.Tan(m_FieldOfView * 0.5f * MathF.PI / 180f);

        // Screen points are in pixels from the bottom left; z is the distance in front of the camera.
        public Ray ScreenPointToRay(Vector3 pos) => ViewportPointToRay(ScreenToViewportPoint(pos));

        public Ray ViewportPointToRay(Vector3 pos)
        {
            float th = TanHalf;
            var local = new Vector3((2f * pos.x - 1f) * th * aspect, (2f * pos.y - 1f) * th, 1f);
            var rot = transform.rotation;
            return new Ray(transform.position + rot * (local * m_NearClipPlane), rot * local);
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float th = TanHalf, z = local.z;
            if (Math.Abs(z) < 1e-7f) z = 1e-7f;
            return new Vector3(0.5f + 0.5f * local.x / (z * th * aspect), 0.5f + 0.5f * local.y / (z * th), local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var v = WorldToViewportPoint(p);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 pos) => new Vector3(pos.x / Screen.width, pos.y / Screen.height, pos.z);
    }
}
