// Stand-in for the Unity engine's components and physics: renderers, materials, colliders,
// lights, the camera, Animation, the immediate-mode GUI's state and Physics.Raycast. They hold
// the values that the scripts set and read; nothing is drawn. Colliders are boxes, compared as
// world-aligned bounds.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Color color = Color.white;

        public Material(string name) { this.name = name; }

        public Color GetColor(string propertyName)
        {
            Color value;
            colors.TryGetValue(propertyName, out value);
            return value;
        }

        public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class Light : Component
    {
        public Color color = Color.white;
    }

    // The main camera is the active one tagged MainCamera.
    public class Camera : Component
    {
        public static Camera main
        {
            get
            {
                foreach (Camera camera in Engine.Active<Camera>())
                    if (camera.tag == "MainCamera")
                        return camera;
                return null;
            }
        }
    }

    // Playing lasts the clip's length in scaled time.
    public class Animation : Component
    {
        float startedAt = float.NegativeInfinity;
        public float length = 1;

        public bool isPlaying { get { return Time.timeSinceLevelLoad - startedAt < length; } }

        /// <summary>
        /// Play needs no clip here: the component counts as playing for length seconds (1 by
        /// default) after each call. Unity's Animation plays only the clips it holds.
        /// </summary>
        public void Play() { startedAt = Time.timeSinceLevelLoad; }
    }

    public class GUISkin : Object
    {
    }

    public static class GUI
    {
        public static Color color = Color.white;
        public static bool enabled = true;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;

        // The world-aligned box around the collider's eight corners.
        internal Bounds bounds
        {
            get
            {
                Bounds b = new Bounds { min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = new Vector3(float.MinValue, float.MinValue, float.MinValue) };
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = transform.TransformPoint(center + Vector3.Scale(size, new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f)));
                    b.min = new Vector3(Mathf.Min(b.min.x, corner.x), Mathf.Min(b.min.y, corner.y), Mathf.Min(b.min.z, corner.z));
                    b.max = new Vector3(Mathf.Max(b.max.x, corner.x), Mathf.Max(b.max.y, corner.y), Mathf.Max(b.max.z, corner.z));
                }
                return b;
            }
        }
    }

    internal struct Bounds
    {
        public Vector3 min, max;

        public bool Intersects(Bounds o)
        {
            // Boxes that only touch do not intersect here, since every test is strict; Unity's
            // Bounds.Intersects counts touching bounds.
            return min.x < o.max.x && o.min.x < max.x && min.y < o.max.y && o.min.y < max.y && min.z < o.max.z && o.min.z < max.z;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
    }

    public static class Physics
    {
        // The nearest enabled collider in the layer mask along the ray, leaving out those that
        // hold its origin.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            foreach (BoxCollider c in Engine.Active<BoxCollider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                // The ray is tested against world-aligned bounds, so a rotated box is hit as its
                // larger enclosing box. Unity tests the collider's own oriented shape.
                Bounds b = c.bounds;
                float near = 0, far = maxDistance;
                float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z };
                float[] lo = { b.min.x, b.min.y, b.min.z }, hi = { b.max.x, b.max.y, b.max.z };
                bool inside = true;
                for (int axis = 0; axis < 3 && near <= far; axis++)
                {
                    inside &= o[axis] > lo[axis] && o[axis] < hi[axis];
                    if (d[axis] == 0)
                    {
                        if (o[axis] < lo[axis] || o[axis] > hi[axis])
                            far = -1;
                        continue;
                    }
                    float t1 = (lo[axis] - o[axis]) / d[axis], t2 = (hi[axis] - o[axis]) / d[axis];
                    near = Mathf.Max(near, Mathf.Min(t1, t2));
                    far = Mathf.Min(far, Mathf.Max(t1, t2));
                }
                if (!inside && near <= far && near < hitInfo.distance)
                    hitInfo = new RaycastHit { point = origin + direction * near, distance = near };
            }
            return hitInfo.distance != float.MaxValue;
        }
    }
}
