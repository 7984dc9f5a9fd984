// Part of the engine stand-in: Camera with plain projection math at its transform; nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4,
    }

    public class Camera : Behaviour
    {
        private static readonly List<Camera> made = new List<Camera>();

        private float? fixedAspect;

        public Camera()
        {
            orthographicSize = 5f;
            fieldOfView = 60f;
            nearClipPlane = 0.3f;
            farClipPlane = 1000f;
            cullingMask = -1;
            clearFlags = CameraClearFlags.Skybox;
            backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
            rect = new Rect(0f, 0f, 1f, 1f);
            lock (made)
                made.Add(this);
        }

        // The first enabled camera on an active object tagged "MainCamera", as in Unity.
        public static Camera main
        {
            get
            {
                foreach (Camera camera in Live())
                    if (camera.gameObject.CompareTag("MainCamera"))
                        return camera;
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get { return Live().ToArray(); }
        }

        public bool orthographic { get; set; }

        public float orthographicSize { get; set; }

        public float fieldOfView { get; set; }

        public float nearClipPlane { get; set; }

        public float farClipPlane { get; set; }

        public float depth { get; set; }

        public int cullingMask { get; set; }

        public CameraClearFlags clearFlags { get; set; }

        public Color backgroundColor { get; set; }

        // Normalized viewport area on the screen.
        public Rect rect { get; set; }

        public Rect pixelRect
        {
            // Always taken from the screen size; Unity uses the size of the target texture when
            // one is set.
            get
            {
                float w = TargetWidth, h = TargetHeight;
                return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
            }
        }

        public float aspect
        {
            get
            {
                if (fixedAspect.HasValue) return fixedAspect.Value;
                Rect pixels = pixelRect;
                return pixels.height > 0f ? pixels.width / pixels.height : 1f;
            }
            // Once set, the aspect stays fixed; this stub has no ResetAspect to return to the
            // pixel ratio, unlike Unity.
            set { fixedAspect = value; }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight, halfWidth;
            HalfExtents(local.z, out halfWidth, out halfHeight);
            float x = halfWidth != 0f ? local.x / halfWidth : 0f;
            float y = halfHeight != 0f ? local.y / halfHeight : 0f;
            return new Vector3((x + 1f) * 0.5f, (y + 1f) * 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight, halfWidth;
            HalfExtents(position.z, out halfWidth, out halfHeight);
            Vector3 local = new Vector3((position.x * 2f - 1f) * halfWidth, (position.y * 2f - 1f) * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect pixels = pixelRect;
            return new Vector3(pixels.x + position.x * pixels.width, pixels.y + position.y * pixels.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect pixels = pixelRect;
            float x = pixels.width != 0f ? (position.x - pixels.x) / pixels.width : 0f;
            float y = pixels.height != 0f ? (position.y - pixels.y) / pixels.height : 0f;
            return new Vector3(x, y, position.z);
        }

        // From the near plane through the viewport point, in the camera's view direction.
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 direction = orthographic ? transform.rotation * Vector3.forward : (near - transform.position).normalized;
            return new Ray(near, direction);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }

        private void HalfExtents(float distance, out float halfWidth, out float halfHeight)
        {
            halfHeight = orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            halfWidth = halfHeight * aspect;
        }

        private float TargetWidth { get { return Screen.width; } }

        private float TargetHeight { get { return Screen.height; } }

        private static List<Camera> Live()
        {
            var live = new List<Camera>();
            lock (made)
            {
                made.RemoveAll(c => c == null);
                foreach (Camera camera in made)
                    if (camera.gameObject != null && camera.isActiveAndEnabled)
                        live.Add(camera);
            }
            return live.OrderBy(c => c.depth).ToList();
        }
    }
}
