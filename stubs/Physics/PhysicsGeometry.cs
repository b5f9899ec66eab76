// Stand-in for the collision geometry of UnityEngine.Physics (PhysicsModule): overlap, penetration and ray tests.
using System;

namespace UnityEngine
{
    internal enum ShapeKind
    {
        Box,
        Round
    }

    // A world-placed collider shape: an oriented box, or a swept sphere (sphere: p0 == p1; capsule: a segment).
    internal struct Shape
    {
        public ShapeKind kind;
        public Vector3 center;
        public Vector3 ax, ay, az;
        public Vector3 half;
        public Vector3 p0, p1;
        public float radius;

        public static Shape Box(Vector3 center, Vector3 ax, Vector3 ay, Vector3 az, Vector3 half)
        {
            return new Shape { kind = ShapeKind.Box, center = center, ax = ax, ay = ay, az = az, half = half };
        }

        public static Shape Round(Vector3 p0, Vector3 p1, float radius)
        {
            return new Shape { kind = ShapeKind.Round, center = (p0 + p1) * 0.5f, p0 = p0, p1 = p1, radius = radius };
        }

        public Vector3 Axis(int i)
        {
            return i == 0 ? ax : i == 1 ? ay : az;
        }

        public static float Comp(Vector3 v, int i)
        {
            return i == 0 ? v.x : i == 1 ? v.y : v.z;
        }

        // World axis-aligned bounds as min/max.
        public void Aabb(out Vector3 min, out Vector3 max)
        {
            if (kind == ShapeKind.Box)
            {
                Vector3 e = new Vector3(
                    MathF.Abs(ax.x) * half.x + MathF.Abs(ay.x) * half.y + MathF.Abs(az.x) * half.z,
                    MathF.Abs(ax.y) * half.x + MathF.Abs(ay.y) * half.y + MathF.Abs(az.y) * half.z,
                    MathF.Abs(ax.z) * half.x + MathF.Abs(ay.z) * half.y + MathF.Abs(az.z) * half.z);
                min = center - e;
                max = center + e;
            }
            else
            {
                Vector3 r = new Vector3(radius, radius, radius);
                min = new Vector3(MathF.Min(p0.x, p1.x), MathF.Min(p0.y, p1.y), MathF.Min(p0.z, p1.z)) - r;
                max = new Vector3(MathF.Max(p0.x, p1.x), MathF.Max(p0.y, p1.y), MathF.Max(p0.z, p1.z)) + r;
            }
        }
    }

    internal static class PhysicsGeometry
    {
        const float Eps = 1e-6f;

        static float Dot(Vector3 a, Vector3 b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }

        static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        static float Len(Vector3 v)
        {
            return MathF.Sqrt(Dot(v, v));
        }

        public static bool AabbOverlap(Vector3 minA, Vector3 maxA, Vector3 minB, Vector3 maxB)
        {
            return minA.x <= maxB.x && maxA.x >= minB.x
                && minA.y <= maxB.y && maxA.y >= minB.y
                && minA.z <= maxB.z && maxA.z >= minB.z;
        }

        // ---- closest points ----

        // Closest point of the box to p (p itself when inside).
        public static Vector3 ClosestOnBox(in Shape b, Vector3 p)
        {
            Vector3 d = p - b.center;
            Vector3 q = b.center;
            for (int i = 0; i < 3; i++)
            {
                Vector3 axis = b.Axis(i);
                float e = Shape.Comp(b.half, i);
                float t = Math.Clamp(Dot(d, axis), -e, e);
                q += axis * t;
            }
            return q;
        }

        public static float ClosestParamOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float len2 = Dot(ab, ab);
            if (len2 < 1e-12f)
            {
                return 0f;
            }
            return Math.Clamp(Dot(p - a, ab) / len2, 0f, 1f);
        }

        // Closest points between segments p1-q1 and p2-q2, as parameters s (first) and t (second).
        public static void ClosestSegmentSegment(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out float s, out float t)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = Dot(d1, d1), e = Dot(d2, d2), f = Dot(d2, r);
            if (a < 1e-12f && e < 1e-12f)
            {
                s = t = 0f;
                return;
            }
            if (a < 1e-12f)
            {
                s = 0f;
                t = Math.Clamp(f / e, 0f, 1f);
                return;
            }
            float c = Dot(d1, r);
            if (e < 1e-12f)
            {
                t = 0f;
                s = Math.Clamp(-c / a, 0f, 1f);
                return;
            }
            float b = Dot(d1, d2);
            float denom = a * e - b * b;
            s = denom > 1e-12f ? Math.Clamp((b * f - c * e) / denom, 0f, 1f) : 0f;
            t = (b * s + f) / e;
            if (t < 0f)
            {
                t = 0f;
                s = Math.Clamp(-c / a, 0f, 1f);
            }
            else if (t > 1f)
            {
                t = 1f;
                s = Math.Clamp((b - c) / a, 0f, 1f);
            }
        }

        // Point of the segment a-b nearest to the box (the distance is convex along the segment).
        public static Vector3 SegmentPointNearestBox(in Shape box, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            if (Dot(ab, ab) < 1e-12f)
            {
                return a;
            }
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 60; i++)
            {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                Vector3 x1 = a + ab * m1, x2 = a + ab * m2;
                Vector3 c1 = ClosestOnBox(box, x1) - x1, c2 = ClosestOnBox(box, x2) - x2;
                if (Dot(c1, c1) <= Dot(c2, c2))
                {
                    hi = m2;
                }
                else
                {
                    lo = m1;
                }
            }
            return a + ab * ((lo + hi) * 0.5f);
        }

        // ---- overlap ----

        public static bool Overlap(in Shape a, in Shape b)
        {
            if (a.kind == ShapeKind.Box && b.kind == ShapeKind.Box)
            {
                return BoxBox(a, b, out _, out _);
            }
            if (a.kind == ShapeKind.Round && b.kind == ShapeKind.Round)
            {
                ClosestSegmentSegment(a.p0, a.p1, b.p0, b.p1, out float s, out float t);
                Vector3 d = (a.p0 + (a.p1 - a.p0) * s) - (b.p0 + (b.p1 - b.p0) * t);
                float r = a.radius + b.radius;
                return Dot(d, d) <= r * r;
            }
            Shape box = a.kind == ShapeKind.Box ? a : b;
            Shape round = a.kind == ShapeKind.Box ? b : a;
            Vector3 p = SegmentPointNearestBox(box, round.p0, round.p1);
            Vector3 off = p - ClosestOnBox(box, p);
            return Dot(off, off) <= round.radius * round.radius;
        }

        // Separating axis test of two oriented boxes. On overlap gives the axis of least
        // penetration, pointing from b towards a, and that depth.
        public static bool BoxBox(in Shape a, in Shape b, out Vector3 dir, out float depth)
        {
            dir = Vector3.zero;
            depth = float.MaxValue;
            Vector3 t = b.center - a.center;
            for (int k = 0; k < 15; k++)
            {
                Vector3 l;
                if (k < 3)
                {
                    l = a.Axis(k);
                }
                else if (k < 6)
                {
                    l = b.Axis(k - 3);
                }
                else
                {
                    l = Cross(a.Axis((k - 6) / 3), b.Axis((k - 6) % 3));
                    float len = Len(l);
                    if (len < 1e-4f)
                    {
                        continue;
                    }
                    l = l / len;
                }
                float ra = Project(a, l), rb = Project(b, l);
                float dist = Dot(t, l);
                float overlap = ra + rb - MathF.Abs(dist);
                if (overlap < 0f)
                {
                    return false;
                }
                // Face axes win ties against edge axes, which are numerically less reliable.
                float biased = k < 6 ? overlap : overlap * 1.0001f + 1e-5f;
                if (biased < depth)
                {
                    depth = biased;
                    dir = dist > 0f ? -l : l;
                }
            }
            depth = BoxDepth(a, b, dir);
            return true;
        }

        static float Project(in Shape box, Vector3 l)
        {
            return MathF.Abs(Dot(box.ax, l)) * box.half.x + MathF.Abs(Dot(box.ay, l)) * box.half.y + MathF.Abs(Dot(box.az, l)) * box.half.z;
        }

        // Exact penetration depth of two boxes along the chosen axis.
        static float BoxDepth(in Shape a, in Shape b, Vector3 l)
        {
            return Project(a, l) + Project(b, l) - MathF.Abs(Dot(b.center - a.center, l));
        }

        // ---- penetration (direction moves a out of b) ----

        public static bool Penetration(in Shape a, in Shape b, out Vector3 dir, out float depth)
        {
            if (a.kind == ShapeKind.Box && b.kind == ShapeKind.Box)
            {
                if (BoxBox(a, b, out dir, out depth) && depth > Eps)
                {
                    return true;
                }
                dir = Vector3.zero;
                depth = 0f;
                return false;
            }
            if (a.kind == ShapeKind.Round && b.kind == ShapeKind.Round)
            {
                ClosestSegmentSegment(a.p0, a.p1, b.p0, b.p1, out float s, out float t);
                Vector3 d = (a.p0 + (a.p1 - a.p0) * s) - (b.p0 + (b.p1 - b.p0) * t);
                float len = Len(d);
                depth = a.radius + b.radius - len;
                dir = len > Eps ? d / len : CrossingNormal(a.p1 - a.p0, b.p1 - b.p0);
                return Clear(ref dir, ref depth);
            }
            if (a.kind == ShapeKind.Round)
            {
                RoundBox(a, b, out dir, out depth);
                return Clear(ref dir, ref depth);
            }
            RoundBox(b, a, out dir, out depth);
            dir = -dir;
            return Clear(ref dir, ref depth);
        }

        // Segments that cross part fastest across both.
        static Vector3 CrossingNormal(Vector3 u, Vector3 v)
        {
            Vector3 n = Cross(u, v);
            float len = Len(n);
            return len > Eps ? n / len : Vector3.up;
        }

        static bool Clear(ref Vector3 dir, ref float depth)
        {
            if (depth > Eps)
            {
                return true;
            }
            dir = Vector3.zero;
            depth = 0f;
            return false;
        }

        // Direction moving the round shape out of the box, and the depth.
        static void RoundBox(in Shape round, in Shape box, out Vector3 dir, out float depth)
        {
            Vector3 p = SegmentPointNearestBox(box, round.p0, round.p1);
            Vector3 q = ClosestOnBox(box, p);
            Vector3 off = p - q;
            float len = Len(off);
            if (len > Eps)
            {
                dir = off / len;
                depth = round.radius - len;
                return;
            }
            // The segment passes through the box: least push of the segment out of it along the
            // box normals or the segment-edge crosses, then the radius on top.
            depth = float.MaxValue;
            dir = Vector3.up;
            Vector3 seg = round.p1 - round.p0;
            for (int k = 0; k < 6; k++)
            {
                Vector3 l = box.Axis(k % 3);
                if (k >= 3)
                {
                    l = Cross(seg, l);
                    float axisLen = Len(l);
                    if (axisLen < 1e-4f)
                    {
                        continue;
                    }
                    l = l / axisLen;
                }
                float c = Dot(box.center, l), e = Project(box, l);
                float s0 = Dot(round.p0, l), s1 = Dot(round.p1, l);
                float up = c + e - MathF.Min(s0, s1), down = MathF.Max(s0, s1) - (c - e);
                float push = MathF.Min(up, down);
                if (push < depth - 1e-5f)
                {
                    depth = push;
                    dir = up <= down ? l : -l;
                }
            }
            depth += round.radius;
        }

        // ---- raycast (dir unit length); a ray starting inside a shape does not hit it ----

        public static bool Raycast(in Shape s, Vector3 origin, Vector3 dir, float maxDistance, out float distance)
        {
            return s.kind == ShapeKind.Box
                ? RayBox(s, origin, dir, maxDistance, out distance)
                : RayRound(s, origin, dir, maxDistance, out distance);
        }

        static bool RayBox(in Shape b, Vector3 origin, Vector3 dir, float maxDistance, out float distance)
        {
            distance = 0f;
            Vector3 rel = origin - b.center;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int hitAxis = -1;
            for (int i = 0; i < 3; i++)
            {
                Vector3 axis = b.Axis(i);
                float o = Dot(rel, axis), d = Dot(dir, axis), e = Shape.Comp(b.half, i);
                if (MathF.Abs(d) < 1e-9f)
                {
                    if (o < -e || o > e)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-e - o) / d, t2 = (e - o) / d;
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                }
                if (t1 > tMin)
                {
                    tMin = t1;
                    hitAxis = i;
                }
                tMax = MathF.Min(tMax, t2);
                if (tMin > tMax)
                {
                    return false;
                }
            }
            if (hitAxis < 0 || tMin < 0f || tMin > maxDistance)
            {
                return false;
            }
            distance = tMin;
            return true;
        }

        static bool RayRound(in Shape s, Vector3 origin, Vector3 dir, float maxDistance, out float distance)
        {
            distance = 0f;
            float r = s.radius;
            Vector3 start = s.p0 + (s.p1 - s.p0) * ClosestParamOnSegment(s.p0, s.p1, origin);
            Vector3 inside = origin - start;
            if (Dot(inside, inside) < r * r)
            {
                return false;
            }
            float best = float.PositiveInfinity;
            RaySphere(s.p0, r, origin, dir, ref best);
            RaySphere(s.p1, r, origin, dir, ref best);
            Vector3 axisVec = s.p1 - s.p0;
            float length = Len(axisVec);
            if (length > Eps)
            {
                Vector3 u = axisVec / length;
                Vector3 m = origin - s.p0;
                Vector3 dPerp = dir - u * Dot(dir, u);
                Vector3 mPerp = m - u * Dot(m, u);
                float a = Dot(dPerp, dPerp), b = 2f * Dot(mPerp, dPerp), c = Dot(mPerp, mPerp) - r * r;
                float disc = b * b - 4f * a * c;
                if (a > 1e-12f && disc >= 0f)
                {
                    float t = (-b - MathF.Sqrt(disc)) / (2f * a);
                    float axial = Dot(m + dir * t, u);
                    if (t >= 0f && axial >= 0f && axial <= length && t < best)
                    {
                        best = t;
                    }
                }
            }
            if (float.IsPositiveInfinity(best) || best > maxDistance)
            {
                return false;
            }
            distance = best;
            return true;
        }

        static void RaySphere(Vector3 c, float r, Vector3 origin, Vector3 dir, ref float best)
        {
            Vector3 m = origin - c;
            float b = Dot(m, dir), cc = Dot(m, m) - r * r;
            float disc = b * b - cc;
            if (disc < 0f)
            {
                return;
            }
            float t = -b - MathF.Sqrt(disc);
            if (t >= 0f && t < best)
            {
                best = t;
            }
        }
    }
}
