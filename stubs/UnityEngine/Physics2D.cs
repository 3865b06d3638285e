// Stand-in of the Unity engine: 2D physics queries, not a simulation. Casts are answered from the enabled colliders
// of active objects on the masked layers: boxes, and the convex polygons of polygon colliders for rays and lines
// (a box cast takes a polygon's bounding box). A cast that starts inside a collider hits it at distance 0, as the
// engine's queries do. Contacts are raised by the host (EngineLoop.Touch / Part).
using System;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider ? collider.transform : null;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider;
    }

    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
            => Cast(origin, direction, distance, Vector2.zero, layerMask, float.NegativeInfinity, float.PositiveInfinity);

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask, float minDepth, float maxDepth)
            => Cast(start, end - start, Vector2.Distance(start, end), Vector2.zero, layerMask, minDepth, maxDepth);

        /// <summary>The box does not turn: the angle is taken as 0.</summary>
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth)
            => Cast(origin, direction, distance, size / 2, layerMask, minDepth, maxDepth);

        /// <summary>Sweeps a point, or a box of the given half size, and returns the nearest box it meets.</summary>
        static RaycastHit2D Cast(Vector2 origin, Vector2 direction, float distance, Vector2 half, int layerMask, float minDepth, float maxDepth)
        {
            float length = Vector2.Distance(Vector2.zero, direction);
            Vector2 dir = length > 0 ? direction / length : Vector2.zero;
            var best = new RaycastHit2D();
            float bestDistance = float.PositiveInfinity;
            foreach (var go in EngineLoop.SceneObjects(true))
            {
                if ((layerMask & (1 << go.layer)) == 0) continue;
                float z = go.transform.position.z;
                if (z < minDepth || z > maxDepth) continue;
                foreach (var c in go.components)
                {
                    if (!(c is Collider2D collider) || !collider.enabled) continue;
                    var (min, max) = collider.Bounds();
                    float t;
                    bool hit = collider is PolygonCollider2D polygon && half == Vector2.zero
                        ? Enter(origin, dir, polygon.WorldPoints(), out t)
                        : Enter(origin, dir, min - half, max + half, out t);
                    if (!hit || t > distance || t >= bestDistance) continue;
                    bestDistance = t;
                    best = new RaycastHit2D { collider = collider, distance = t, point = origin + dir * t };
                }
            }
            return best;
        }

        /// <summary>Where a ray enters a convex polygon: 0 when it starts inside; a ray leaving from its edge does not hit it.</summary>
        static bool Enter(Vector2 origin, Vector2 dir, Vector2[] points, out float t)
        {
            t = float.PositiveInfinity;
            int sign = 0;
            bool inside = true;
            for (int i = 0; i < points.Length; i++)
            {
                Vector2 a = points[i], edge = points[(i + 1) % points.Length] - a, toOrigin = origin - a;
                float side = Cross(edge, toOrigin);
                if (Math.Abs(side) < 1e-6f || (sign != 0 && Math.Sign(side) != sign)) inside = false;
                sign = sign == 0 ? Math.Sign(side) : sign;
                float denominator = Cross(dir, edge);
                if (Math.Abs(denominator) < 1e-9f) continue;
                float along = Cross(-toOrigin, edge) / denominator, at = Cross(-toOrigin, dir) / denominator;
                if (along > 1e-5f && at >= 0 && at <= 1) t = Math.Min(t, along);
            }
            if (inside) t = 0;
            return inside || t < float.PositiveInfinity;
        }

        static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;

        /// <summary>Where a ray enters a box: 0 when it starts inside; a ray leaving from the box's edge does not hit it.</summary>
        static bool Enter(Vector2 origin, Vector2 dir, Vector2 min, Vector2 max, out float t)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            t = 0;
            for (int axis = 0; axis < 2; axis++)
            {
                float o = axis == 0 ? origin.x : origin.y, d = axis == 0 ? dir.x : dir.y;
                float lo = axis == 0 ? min.x : min.y, hi = axis == 0 ? max.x : max.y;
                if (d == 0)
                {
                    if (o <= lo || o >= hi) return false;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (far <= 0 || near > far) return false;
            t = Math.Max(near, 0);
            return true;
        }
    }
}
