// Stand-in for Unity's Camera (UnityEngine): only what the game calls.
// Projection from the transform: the camera looks along its +Z (left-handed); viewport z = distance along forward.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public RenderTexture targetTexture;
        [NonSerialized] float aspectValue = -1;

        /// <summary>Width over height; the screen's (16:9 when it has no size) until set.</summary>
        public float aspect
        {
            get => aspectValue > 0 ? aspectValue : Screen.width > 0 && Screen.height > 0 ? (float)Screen.width / Screen.height : 16f / 9f;
            set => aspectValue = value;
        }

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main => Engine.LiveComponents<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));

        /// <summary>Draws nothing: the targetTexture's pixels stay blank.</summary>
        public void Render() { }

        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        // Half the view's height and width at distance 1 (perspective) or in world units (orthographic).
        float HalfHeight => orthographic ? orthographicSize : MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight, w = h * aspect, d = orthographic ? 1 : p.z;
            return new Vector3(0.5f + p.x / (w * d) * 0.5f, 0.5f + p.y / (h * d) * 0.5f, p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeight, w = h * aspect, d = orthographic ? 1 : position.z;
            var local = new Vector3((position.x - 0.5f) * 2 * w * d, (position.y - 0.5f) * 2 * h * d, position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>A world ray from the near plane through the viewport point (its z is ignored).</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
        }
    }
}
