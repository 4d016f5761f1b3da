// Stand-in for the game engine's built-in components: cameras, bodies, particles, renderers and
// canvases. Nothing is drawn; what the scripts read and set is kept. See README.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public int cullingMask = -1;

        public static Camera main
        {
            get
            {
                var go = GameObject.FindGameObjectWithTag("MainCamera");
                return go == null ? null : go.GetComponent<Camera>();
            }
        }

        /// <summary>Perspective projection into pixels; z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float focal = Screen.height / 2f / Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            float z = Math.Abs(local.z) < 1e-5f ? 1e-5f : local.z;
            return new Vector3(Screen.width / 2f + local.x / z * focal, Screen.height / 2f + local.y / z * focal, local.z);
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }
    }

    /// <summary>
    /// Only Force and Impulse exist here, whereas Unity also has Acceleration and VelocityChange.
    /// </summary>
    public enum ForceMode { Force = 0, Impulse = 1 }

    /// <summary>A body that is not kinematic falls under gravity.</summary>
    public class Rigidbody : Component
    {
        public bool isKinematic;
        public float mass = 1;
        [NonSerialized] public Vector3 velocity;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            // Force is applied at once as one fixed 0.02 s step, whereas Unity applies it in the
            // next physics step using Time.fixedDeltaTime.
            velocity += mode == ForceMode.Impulse ? force / mass : force * (0.02f / mass);
        }

        internal void Tick(float dt)
        {
            if (isKinematic) { velocity = Vector3.zero; return; }
            velocity += new Vector3(0, -9.81f, 0) * dt;
            transform.position += velocity * dt;
        }
    }

    public class ParticleSystem : Component
    {
        public struct MainModule
        {
            internal ParticleSystem system;
            public float duration { get { return system.duration; } }
        }

        public float duration = 1;
        [NonSerialized] public bool isPlaying;
        public MainModule main { get { return new MainModule { system = this }; } }
        public void Play() { isPlaying = true; }
    }

    public class Sprite : Object { }
    public class Material : Object { }

    public class SkinnedMeshRenderer : Component
    {
        public Material[] materials = new Material[0];
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }
}
