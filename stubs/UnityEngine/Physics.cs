// Stand-in for UnityEngine.Physics, RaycastHit, QueryTriggerInteraction and Collision: a plain box-world physics step and queries.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    public struct RaycastHit
    {
        /// <summary>
        /// Only the collider is filled in. Unity's RaycastHit also gives the point, normal and
        /// distance, which have no counterpart here.
        /// </summary>
        internal Collider m_Collider;

        public Collider collider { get { return m_Collider; } }
    }

    // What a collider's object is told about the other one when they start to touch.
    public class Collision
    {
        /// <summary>
        /// Only gameObject and collider are exposed. Unity's Collision also carries contact points,
        /// relative velocity, impulse and more.
        /// </summary>
        private readonly Collider _collider;
        private readonly Rigidbody _rigidbody;

        internal Collision(Collider other, Rigidbody otherBody)
        {
            _collider = other;
            _rigidbody = otherBody;
        }

        // The object hit: the one carrying the other collider's Rigidbody where there is one, else the collider's own.
        public GameObject gameObject { get { return _rigidbody != null ? _rigidbody.gameObject : _collider.gameObject; } }
        public Collider collider { get { return _collider; } }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        // Largest angular speed a body may reach (rad/s).
        private const float MaxAngularVelocity = 7f;
        // Boxes closer than this count as touching.
        private const float ContactTolerance = 1e-3f;
        // Overlap deeper than this on every axis is a penetration to push out of.
        private const float PenetrationTolerance = 1e-4f;

        private static readonly List<Collider> colliders = new List<Collider>();
        private static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        private static HashSet<long> contacts = new HashSet<long>();
        private static int nextColliderId;
        // Layer pairs that don't collide (the project's layer collision matrix); bit b of ignoredLayers[a].
        private static readonly int[] ignoredLayers = new int[32];

        internal struct Box
        {
            public Vector3 min;
            public Vector3 max;

            public Box(Vector3 min, Vector3 max)
            {
                this.min = min;
                this.max = max;
            }

            public Box Moved(Vector3 d) { return new Box(min + d, max + d); }

            public Box Expanded(float r)
            {
                Vector3 e = new Vector3(r, r, r);
                return new Box(min - e, max + e);
            }

            public bool Touches(Box o, float tol)
            {
                return min.x <= o.max.x + tol && max.x >= o.min.x - tol
                    && min.y <= o.max.y + tol && max.y >= o.min.y - tol
                    && min.z <= o.max.z + tol && max.z >= o.min.z - tol;
            }

            // Depth of overlap on one axis (negative when apart).
            public float Overlap(Box o, int axis)
            {
                return Math.Min(max[axis], o.max[axis]) - Math.Max(min[axis], o.min[axis]);
            }
        }

        internal static int Register(Collider c)
        {
            colliders.Add(c);
            return ++nextColliderId;
        }

        internal static void Register(Rigidbody rb)
        {
            bodies.Add(rb);
        }

        // Forgets every collider, body and contact (the host's reset).
        internal static void ResetWorld()
        {
            colliders.Clear();
            bodies.Clear();
            contacts = new HashSet<long>();
            gravity = new Vector3(0f, -9.81f, 0f);
            Array.Clear(ignoredLayers, 0, ignoredLayers.Length);
        }

        /// <summary>Colliders on these two layers neither touch nor block each other (queries are not affected).</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { ignoredLayers[layer1] |= 1 << layer2; ignoredLayers[layer2] |= 1 << layer1; }
            else { ignoredLayers[layer1] &= ~(1 << layer2); ignoredLayers[layer2] &= ~(1 << layer1); }
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return (ignoredLayers[layer1] & (1 << layer2)) != 0;
        }

        // ---------------------------------------------------------------- queries

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = -1, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // The default layerMask of -1 includes every layer, whereas Unity's default excludes
            // the Ignore Raycast layer.
            return Cast(origin, 0f, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        // The sphere is swept as a ray against each box grown by the radius.
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = -1, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, radius, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        private static bool Cast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance,
            int layerMask, QueryTriggerInteraction query)
        {
            hitInfo = new RaycastHit();
            double len = direction.magnitude;
            if (len < 1e-12) return false;
            Vector3 dir = direction / (float)len;
            // UseGlobal is treated like Ignore here. In Unity, UseGlobal follows
            // Physics.queriesHitTriggers, which is true by default, so triggers are hit.
            bool hitTriggers = query == QueryTriggerInteraction.Collide;
            bool found = false;
            float best = maxDistance;
            foreach (Collider c in LiveColliders())
            {
                if (c.isTrigger && !hitTriggers) continue;
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Box box = c.WorldBox();
                // Unity sweeps a true sphere, but the grown box has square edges and corners, so
                // near a box's edges and corners this can report hits that a sphere would miss.
                if (radius > 0f) box = box.Expanded(radius);
                float tEnter, tExit;
                int axis;
                if (!RayBox(origin, dir, box, out tEnter, out tExit, out axis)) continue;
                if (tEnter < 0f) continue; // starts inside: not reported
                if (tEnter > best || (found && tEnter == best)) continue;
                if (tEnter > maxDistance) continue;
                found = true;
                best = tEnter;
                hitInfo.m_Collider = c;
            }
            return found;
        }

        // Slab test; tEnter/tExit along dir, axis is the one entered last.
        private static bool RayBox(Vector3 o, Vector3 d, Box b, out float tEnter, out float tExit, out int axis)
        {
            double enter = double.NegativeInfinity, exit = double.PositiveInfinity;
            axis = 0;
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0f)
                {
                    if (o[i] < b.min[i] || o[i] > b.max[i]) { tEnter = tExit = 0f; return false; }
                    continue;
                }
                double t1 = (b.min[i] - (double)o[i]) / d[i];
                double t2 = (b.max[i] - (double)o[i]) / d[i];
                if (t1 > t2) { double t = t1; t1 = t2; t2 = t; }
                if (t1 > enter) { enter = t1; axis = i; }
                if (t2 < exit) exit = t2;
            }
            tEnter = (float)enter;
            tExit = (float)exit;
            return enter <= exit && exit >= 0;
        }

        // ---------------------------------------------------------------- the step

        private struct Shape
        {
            public Collider collider;
            public Rigidbody body;   // attachedRigidbody, null for static colliders
            public Box box;
        }

        // One physics step of dt seconds (the frame loop calls it after each FixedUpdate pass).
        internal static void Simulate(float dt)
        {
            Prune();

            // Shapes before moving.
            List<Shape> shapes = CollectShapes();
            List<Shape> statics = new List<Shape>();
            foreach (Shape s in shapes) if (s.body == null) statics.Add(s);

            // Displacement of each body made by this step's integration (teleports by scripts are not swept).
            Dictionary<Rigidbody, Vector3> moved = new Dictionary<Rigidbody, Vector3>();

            foreach (Rigidbody rb in bodies.ToArray())
            {
                if (!rb.IsLive)
                {
                    if (rb != null) { rb.pendingAcceleration = Vector3.zero; rb.pendingAngularAcceleration = Vector3.zero; }
                    continue;
                }
                if (rb.isKinematic)
                {
                    rb.pendingAcceleration = Vector3.zero;
                    rb.pendingAngularAcceleration = Vector3.zero;
                    continue;
                }
                Integrate(rb, dt, shapes, statics, moved);
            }

            // Contacts after moving.
            List<Shape> after = CollectShapes();
            HashSet<long> now = new HashSet<long>();
            List<KeyValuePair<Shape, Shape>> entered = new List<KeyValuePair<Shape, Shape>>();
            for (int i = 0; i < after.Count; i++)
            {
                Shape a = after[i];
                for (int j = i + 1; j < after.Count; j++)
                {
                    Shape b = after[j];
                    // Pairs with a kinematic body are still checked, so kinematic-versus-static
                    // and kinematic-versus-kinematic contacts raise OnCollisionEnter. Unity sends
                    // no collision messages for those pairs.
                    if (a.body == null && b.body == null) continue;
                    if (GetIgnoreLayerCollision(a.collider.gameObject.layer, b.collider.gameObject.layer)) continue;
                    if (a.body != null && ReferenceEquals(a.body, b.body)) continue;
                    if (!InContact(a, b, moved)) continue;
                    long key = PairKey(a.collider, b.collider);
                    now.Add(key);
                    if (!contacts.Contains(key)) entered.Add(new KeyValuePair<Shape, Shape>(a, b));
                }
            }
            contacts = now;

            // Only OnCollisionEnter is ever sent. Triggers never enter the shape lists, so there
            // is no OnCollisionStay, OnCollisionExit or OnTrigger message, unlike in Unity.
            foreach (KeyValuePair<Shape, Shape> pair in entered)
            {
                Notify(pair.Key, pair.Value);
                Notify(pair.Value, pair.Key);
            }
        }

        private static void Notify(Shape self, Shape other)
        {
            if (self.collider == null || other.collider == null) return;
            GameObject go = self.collider.gameObject;
            if (go.activeInHierarchy)
                go.SendMessageToScripts("OnCollisionEnter", new Collision(other.collider, other.body));
            if (self.body != null && self.body.gameObject != go && self.body.gameObject.activeInHierarchy)
                self.body.gameObject.SendMessageToScripts("OnCollisionEnter", new Collision(other.collider, other.body));
        }

        private static bool InContact(Shape a, Shape b, Dictionary<Rigidbody, Vector3> moved)
        {
            if (a.box.Touches(b.box, ContactTolerance)) return true;
            Vector3 da = Displacement(a.body, moved);
            Vector3 db = Displacement(b.body, moved);
            Vector3 rel = da - db;
            if (rel.sqrMagnitude == 0f) return false;
            // Did a sweep past b during the step?
            float t;
            int axis;
            return Sweep(a.box.Moved(-da), rel, b.box.Moved(-db), out t, out axis);
        }

        private static Vector3 Displacement(Rigidbody rb, Dictionary<Rigidbody, Vector3> moved)
        {
            Vector3 d;
            if (rb != null && moved.TryGetValue(rb, out d)) return d;
            return Vector3.zero;
        }

        private static void Integrate(Rigidbody rb, float dt, List<Shape> shapes, List<Shape> statics, Dictionary<Rigidbody, Vector3> moved)
        {
            // Only colliders without a body block the move, so bodies, kinematic or not, pass
            // through each other. In Unity, dynamic bodies collide with other bodies and are
            // pushed apart.
            statics = statics.FindAll(s => !GetIgnoreLayerCollision(rb.gameObject.layer, s.collider.gameObject.layer));
            Vector3 v = rb.velocity;
            Vector3 acc = rb.pendingAcceleration;
            if (rb.useGravity) acc += gravity;
            v += acc * dt;
            if (rb.drag > 0f) v *= 1f / (1f + rb.drag * dt);

            Vector3 w = rb.angularVelocity + rb.pendingAngularAcceleration * dt;
            if (rb.angularDrag > 0f) w *= 1f / (1f + rb.angularDrag * dt);
            if (w.sqrMagnitude > MaxAngularVelocity * MaxAngularVelocity) w = w.normalized * MaxAngularVelocity;

            rb.pendingAcceleration = Vector3.zero;
            rb.pendingAngularAcceleration = Vector3.zero;

            Transform t = rb.transform;
            if (w.sqrMagnitude > 0f)
            {
                float angle = w.magnitude * dt * Mathf.Rad2Deg;
                t.rotation = (Quaternion.AngleAxis(angle, w) * t.rotation).normalized;
            }

            // This body's solid colliders, as they were before the move.
            List<Box> own = new List<Box>();
            foreach (Shape s in shapes)
                if (ReferenceEquals(s.body, rb) && !s.collider.isTrigger) own.Add(s.box);

            Vector3 p0 = t.position;
            Vector3 remaining = v * dt;
            Vector3 offset = Vector3.zero; // movement so far

            // Slide against static boxes: stop at the first face met, then move on along the other axes.
            for (int iter = 0; iter < 3 && remaining.sqrMagnitude > 0f && own.Count > 0; iter++)
            {
                float bestT = 2f;
                int bestAxis = -1;
                Box bestOwn = new Box(), bestStatic = new Box();
                foreach (Box ob in own)
                {
                    Box cur = ob.Moved(offset);
                    foreach (Shape s in statics)
                    {
                        if (Penetrating(cur, s.box)) continue;
                        float tHit;
                        int axis;
                        if (!Sweep(cur, remaining, s.box, out tHit, out axis)) continue;
                        if (tHit < bestT) { bestT = tHit; bestAxis = axis; bestOwn = cur; bestStatic = s.box; }
                    }
                }
                if (bestAxis < 0) break;
                Vector3 step = remaining * bestT;
                // Touch the face exactly on the axis that was hit.
                float face = remaining[bestAxis] > 0f
                    ? bestStatic.min[bestAxis] - bestOwn.max[bestAxis]
                    : bestStatic.max[bestAxis] - bestOwn.min[bestAxis];
                step[bestAxis] = face;
                offset += step;
                remaining = remaining * (1f - bestT);
                if ((remaining[bestAxis] > 0f) == (v[bestAxis] > 0f)) v[bestAxis] = 0f;
                remaining[bestAxis] = 0f;
            }
            offset += remaining;

            // Push out of any static box still overlapped, along the shallowest axis.
            for (int iter = 0; iter < 4; iter++)
            {
                bool pushed = false;
                foreach (Box ob in own)
                {
                    Box cur = ob.Moved(offset);
                    foreach (Shape s in statics)
                    {
                        if (!Penetrating(cur, s.box)) continue;
                        int axis = 0;
                        float depth = float.MaxValue;
                        for (int i = 0; i < 3; i++)
                        {
                            float o = cur.Overlap(s.box, i);
                            if (o < depth) { depth = o; axis = i; }
                        }
                        float curMid = (cur.min[axis] + cur.max[axis]) * 0.5f;
                        float sMid = (s.box.min[axis] + s.box.max[axis]) * 0.5f;
                        float sign = curMid >= sMid ? 1f : -1f;
                        offset[axis] += sign > 0 ? s.box.max[axis] - cur.min[axis] : s.box.min[axis] - cur.max[axis];
                        if (v[axis] * sign < 0f) v[axis] = 0f;
                        pushed = true;
                        break;
                    }
                    if (pushed) break;
                }
                if (!pushed) break;
            }

            rb.velocity = v;
            rb.angularVelocity = w;
            if (offset.sqrMagnitude > 0f) t.position = p0 + offset;
            moved[rb] = offset;
        }

        private static bool Penetrating(Box a, Box b)
        {
            return a.Overlap(b, 0) > PenetrationTolerance && a.Overlap(b, 1) > PenetrationTolerance && a.Overlap(b, 2) > PenetrationTolerance;
        }

        // Box a moving by d meets box b at fraction t in [0,1]; axis is the face entered.
        private static bool Sweep(Box a, Vector3 d, Box b, out float t, out int axis)
        {
            double enter = double.NegativeInfinity, exit = double.PositiveInfinity;
            axis = -1;
            t = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0f)
                {
                    // No motion on this axis: they must already overlap there (touching is not enough).
                    if (!(a.min[i] < b.max[i] && a.max[i] > b.min[i])) return false;
                    continue;
                }
                double e, x;
                if (d[i] > 0f)
                {
                    e = ((double)b.min[i] - a.max[i]) / d[i];
                    x = ((double)b.max[i] - a.min[i]) / d[i];
                    // Slightly sunk in (within tolerance) counts as touching the face.
                    if (e < 0 && b.min[i] - a.max[i] > -PenetrationTolerance) e = 0;
                }
                else
                {
                    e = ((double)b.max[i] - a.min[i]) / d[i];
                    x = ((double)b.min[i] - a.max[i]) / d[i];
                    if (e < 0 && a.min[i] - b.max[i] > -PenetrationTolerance) e = 0;
                }
                if (e > enter) { enter = e; axis = i; }
                if (x < exit) exit = x;
            }
            if (axis < 0) return false;
            if (enter < 0 || enter > 1 || enter >= exit) return false;
            t = (float)enter;
            return true;
        }

        private static long PairKey(Collider a, Collider b)
        {
            long x = a.physicsId, y = b.physicsId;
            return x < y ? (x << 32) | y : (y << 32) | x;
        }

        // Drops colliders and bodies that have been destroyed.
        private static void Prune()
        {
            colliders.RemoveAll(c => !ReferenceEquals(c.gameObject, null) && c == null);
            bodies.RemoveAll(b => !ReferenceEquals(b.gameObject, null) && b == null);
        }

        private static List<Collider> LiveColliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (Collider c in colliders)
                if (!ReferenceEquals(c.gameObject, null) && c.IsLive) list.Add(c);
            return list;
        }

        private static List<Shape> CollectShapes()
        {
            List<Shape> list = new List<Shape>();
            foreach (Collider c in LiveColliders())
            {
                if (c.isTrigger) continue;
                Rigidbody rb = c.attachedRigidbody;
                if (rb != null && !rb.gameObject.activeInHierarchy) rb = null;
                list.Add(new Shape { collider = c, body = rb, box = c.WorldBox() });
            }
            return list;
        }
    }
}
