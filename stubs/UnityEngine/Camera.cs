// Stands in for the Unity engine's Camera: a perspective projection over the whole screen from the
// camera's transform. Nothing is rendered.
using System;

namespace UnityEngine
{
    public class Camera : Component
    {
        const float NearClip = 0.3f;

        public float fieldOfView { get; set; } = 60;
        public float pixelWidth => Screen.width;
        public float pixelHeight => Screen.height;
        public float aspect => pixelWidth / pixelHeight;

        float TanHalf => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);

        /// <summary>The point z units in front of the camera that shows at screen point (x, y).</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var nx = 2 * position.x / pixelWidth - 1;
            var ny = 2 * position.y / pixelHeight - 1;
            var local = new Vector3(nx * TanHalf * aspect * position.z, ny * TanHalf * position.z, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = transform.rotation.Inverse() * (position - transform.position);
            if (Math.Abs(local.z) < 1e-6f) return new Vector3(pixelWidth / 2, pixelHeight / 2, local.z);
            var x = (local.x / (local.z * TanHalf * aspect) + 1) * pixelWidth / 2;
            var y = (local.y / (local.z * TanHalf) + 1) * pixelHeight / 2;
            return new Vector3(x, y, local.z);
        }

        /// <summary>The ray from the near plane through the screen point.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            var near = ScreenToWorldPoint(new Vector3(position.x, position.y, NearClip));
            return new Ray(near, near - transform.position);
        }
    }
}
