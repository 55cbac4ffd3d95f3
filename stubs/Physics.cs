// Stand-in for the game engine (not the engine itself): box colliders, rays, the screen camera and
// layers. No bodies move by physics; colliders are only tested for overlap and ray hits.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool isTrigger;
        internal abstract (Vector3 min, Vector3 max) Bounds();
        internal abstract bool Cast(Ray ray, out float distance);
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;

        internal override (Vector3 min, Vector3 max) Bounds()
        {
            var q = transform.rotation;
            var c = transform.TransformPoint(center);
            var axes = new[] { q * new Vector3(size.x / 2, 0, 0), q * new Vector3(0, size.y / 2, 0), q * new Vector3(0, 0, size.z / 2) };
            var half = new Vector3(axes.Sum(a => Math.Abs(a.x)), axes.Sum(a => Math.Abs(a.y)), axes.Sum(a => Math.Abs(a.z)));
            return (c - half, c + half);
        }

        // Slab test in the box's own space; a ray that starts inside does not hit.
        internal override bool Cast(Ray ray, out float distance)
        {
            var inverse = Quaternion.Inverse(transform.rotation);
            var o = inverse * (ray.origin - transform.TransformPoint(center));
            var d = inverse * ray.direction;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            var (os, ds, hs) = (new[] { o.x, o.y, o.z }, new[] { d.x, d.y, d.z }, new[] { size.x / 2, size.y / 2, size.z / 2 });
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-8f)
                {
                    if (Math.Abs(os[i]) > hs[i]) { distance = 0; return false; }
                    continue;
                }
                float t1 = (-hs[i] - os[i]) / ds[i], t2 = (hs[i] - os[i]) / ds[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            return near <= far && near >= 0;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
    }

    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        internal static bool Overlap((Vector3 min, Vector3 max) a, (Vector3 min, Vector3 max) b) =>
            a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y && a.min.z <= b.max.z && b.min.z <= a.max.z;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = default;
            float nearest = maxDistance;
            bool hit = false;
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if ((layerMask & 1 << c.gameObject.layer) == 0 || c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) continue;
                if (!c.Cast(ray, out float distance) || distance > nearest) continue;
                nearest = distance;
                hitInfo = new RaycastHit { point = ray.GetPoint(distance), collider = c };
                hit = true;
            }
            return hit;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            Object.FindObjectsOfType<Collider>().Where(c =>
            {
                var (min, max) = c.Bounds();
                // This tests the sphere against the axis-aligned box around the collider. A
                // rotated box can therefore match near its corners where Unity, which uses the
                // box's own shape, would not.
                var closest = new Vector3(Math.Clamp(position.x, min.x, max.x), Math.Clamp(position.y, min.y, max.y), Math.Clamp(position.z, min.z, max.z));
                return Vector3.Distance(closest, position) <= radius;
            }).ToArray();
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        // The project's layer names; a name gets the next free layer the first time it is asked for.
        private static readonly List<string> names = new List<string> { "Default" };

        /// <summary>
        /// An unknown name gets a new index here, with no cap at Unity's 32 layers. Unity returns
        /// -1 for a name that has no layer.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (!names.Contains(layerName)) names.Add(layerName);
            return names.IndexOf(layerName);
        }
    }

    // A perspective camera with a 60 degree vertical field of view on a 1920 x 1080 screen.
    public class Camera : Component
    {
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tan = MathF.Tan(MathF.PI / 6);
            var direction = new Vector3((pos.x / 960 - 1) * tan * 16 / 9, (pos.y / 540 - 1) * tan, 1);
            return new Ray(transform.position, transform.rotation * direction);
        }
    }
}
