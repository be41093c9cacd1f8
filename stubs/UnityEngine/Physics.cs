// Stand-in for the Unity engine (UnityEngine): plain physics - rigid bodies, sphere and box colliders,
// collisions and queries - in the XY plane (z is ignored), stepped by Physics.Simulate at each fixed step.
// Joints are in Joints.cs. Deterministic: no random numbers, no real time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    // A body is simulated while it is not kinematic and its object is active. Forces collect until the
    // next fixed step: Force and Acceleration act over the step, Impulse and VelocityChange at once.
    public class Rigidbody : Component
    {
        float m_Mass = 1f;
        float m_Drag;
        float m_AngularDrag = 0.05f;
        bool m_UseGravity = true;
        bool m_IsKinematic;
        RigidbodyConstraints m_Constraints;
        float m_MaxAngularVelocity = 7f;
        Vector3 m_CenterOfMass;
        bool m_CenterOfMassSet;
        [NonSerialized] internal Vector3 m_Velocity, m_AngularVelocity;
        [NonSerialized] internal Vector3 m_Acceleration, m_VelocityChange;
        [NonSerialized] internal float m_AngularAcceleration, m_AngularChange;

        public float mass { get { return m_Mass; } set { m_Mass = Mathf.Max(value, 1e-7f); } }
        public float drag { get { return m_Drag; } set { m_Drag = Mathf.Max(value, 0f); } }
        public float angularDrag { get { return m_AngularDrag; } set { m_AngularDrag = Mathf.Max(value, 0f); } }
        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
        public RigidbodyConstraints constraints { get { return m_Constraints; } set { m_Constraints = value; } }
        public float maxAngularVelocity { get { return m_MaxAngularVelocity; } set { m_MaxAngularVelocity = Mathf.Max(value, 0f); } }

        /// <summary>A kinematic body doesn't move by physics and stands still for moving bodies.</summary>
        public bool isKinematic
        {
            get { return m_IsKinematic; }
            set
            {
                m_IsKinematic = value;
                if (value) { m_Velocity = m_AngularVelocity = Vector3.zero; ClearForces(); }
            }
        }

        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        /// <summary>Radians per second; in the XY plane the spin is z.</summary>
        public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        /// <summary>In the body's local space; by default the middle of its colliders.</summary>
        public Vector3 centerOfMass
        {
            get { return m_CenterOfMassSet ? m_CenterOfMass : transform.InverseTransformPoint(worldCenterOfMass); }
            set { m_CenterOfMass = value; m_CenterOfMassSet = true; }
        }

        public Vector3 worldCenterOfMass
        {
            get
            {
                Vector2 com; float inertia;
                Physics.MassProperties(this, Physics.ShapesOf(this), out com, out inertia);
                return new Vector3(com.x, com.y, transform.position.z);
            }
        }

        internal bool HasCenterOfMass(out Vector3 world)
        {
            world = m_CenterOfMassSet ? transform.TransformPoint(m_CenterOfMass) : Vector3.zero;
            return m_CenterOfMassSet;
        }

        internal void ClearForces()
        {
            m_Acceleration = m_VelocityChange = Vector3.zero;
            m_AngularAcceleration = m_AngularChange = 0f;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: m_Acceleration += force / m_Mass; break;
                case ForceMode.Acceleration: m_Acceleration += force; break;
                case ForceMode.Impulse: m_VelocityChange += force / m_Mass; break;
                default: m_VelocityChange += force; break;
            }
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            AddForce(transform.TransformDirection(force), mode);
        }

        /// <summary>The force, and the spin about z that it gives when it acts away from the center of mass.</summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic) return;
            AddForce(force, mode);
            Vector2 com; float inertia;
            Physics.MassProperties(this, Physics.ShapesOf(this), out com, out inertia);
            float torque = (position.x - com.x) * force.y - (position.y - com.y) * force.x;
            float spin = torque / inertia;
            if (mode == ForceMode.Acceleration || mode == ForceMode.VelocityChange) spin *= m_Mass;
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) m_AngularAcceleration += spin;
            else m_AngularChange += spin;
        }

        /// <summary>
        /// Pushes away from the explosion at the body's collider point nearest to it, falling linearly to
        /// nothing at the radius (a radius of 0 gives the whole force); upwardsModifier lowers the
        /// explosion's center for the direction, lifting the body.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius,
            float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic) return;
            Vector2 point = Physics.ClosestPoint(this, explosionPosition);
            float distance = (point - (Vector2)explosionPosition).magnitude;
            float scale = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            if (scale <= 0f) return;
            Vector2 direction = point - ((Vector2)explosionPosition - Vector2.up * upwardsModifier);
            direction = direction.sqrMagnitude > 1e-12f ? direction.normalized : Vector2.up;
            AddForceAtPosition(direction * explosionForce * scale, new Vector3(point.x, point.y, explosionPosition.z), mode);
        }
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;

        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

        public Vector3 size { get { return extents * 2f; } set { extents = value * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
    }

    // A bare Collider (as RequireComponent(typeof(Collider)) adds) has no shape: add a SphereCollider or a
    // BoxCollider before the components that require one.
    public class Collider : Component
    {
        bool m_ColliderEnabled = true;
        bool m_IsTrigger;

        public bool enabled { get { return m_ColliderEnabled; } set { m_ColliderEnabled = value; } }
        /// <summary>A trigger is found by queries but doesn't collide.</summary>
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

        /// <summary>The nearest Rigidbody on this object or its parents.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var body = t.gameObject.GetComponent<Rigidbody>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        /// <summary>The world box around the collider (x and y from its shape in the XY plane).</summary>
        public Bounds bounds
        {
            get
            {
                var s = Shape();
                if (s == null) return new Bounds(transform.position, Vector3.zero);
                return new Bounds(new Vector3((s.min.x + s.max.x) * 0.5f, (s.min.y + s.max.y) * 0.5f, s.z),
                    new Vector3(s.max.x - s.min.x, s.max.y - s.min.y, s.depth));
            }
        }

        internal virtual Physics.Shape Shape() { return null; }

        protected static float Abs(float f) { return Math.Abs(f); }
    }

    public class SphereCollider : Collider
    {
        Vector3 m_Center;
        float m_Radius = 0.5f;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        internal override Physics.Shape Shape()
        {
            var scale = transform.lossyScale;
            float r = m_Radius * Math.Max(Abs(scale.x), Math.Max(Abs(scale.y), Abs(scale.z)));
            var c = transform.TransformPoint(m_Center);
            return new Physics.Shape(this, c, r);
        }
    }

    public class BoxCollider : Collider
    {
        Vector3 m_Center;
        Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        internal override Physics.Shape Shape()
        {
            var scale = transform.lossyScale;
            var rotation = transform.rotation;
            Vector2 ax = rotation * Vector3.right, ay = rotation * Vector3.up;
            ax = ax.sqrMagnitude > 1e-8f ? ax.normalized : Vector2.right;
            ay = new Vector2(-ax.y, ax.x) * (Vector2.Dot(ay, new Vector2(-ax.y, ax.x)) < 0f ? -1f : 1f);
            var c = transform.TransformPoint(m_Center);
            return new Physics.Shape(this, c, ax, ay, Abs(m_Size.x * scale.x) * 0.5f, Abs(m_Size.y * scale.y) * 0.5f,
                Abs(m_Size.z * scale.z));
        }
    }

    public struct ContactPoint
    {
        internal Vector3 m_Point, m_Normal;

        public Vector3 point { get { return m_Point; } }
        /// <summary>Points away from the other collider, toward this one.</summary>
        public Vector3 normal { get { return m_Normal; } }
    }

    // What OnCollisionEnter and OnCollisionExit receive: the other side of the contact.
    public class Collision
    {
        internal Collider m_Collider;
        internal Rigidbody m_Rigidbody;
        internal Vector3 m_RelativeVelocity;
        internal ContactPoint[] m_Contacts = new ContactPoint[0];

        public Collider collider { get { return m_Collider; } }
        public Rigidbody rigidbody { get { return m_Rigidbody; } }
        /// <summary>The other body's object, or the other collider's when it has no body.</summary>
        public GameObject gameObject { get { return m_Rigidbody != null ? m_Rigidbody.gameObject : m_Collider != null ? m_Collider.gameObject : null; } }
        public Transform transform { get { var go = gameObject; return go != null ? go.transform : null; } }
        /// <summary>This body's velocity minus the other's, as they met.</summary>
        public Vector3 relativeVelocity { get { return m_RelativeVelocity; } }
        public ContactPoint[] contacts { get { return m_Contacts; } }
    }

    public struct RaycastHit
    {
        internal Vector3 m_Point, m_Normal;
        internal float m_Distance;
        internal Collider m_Collider;

        public Vector3 point { get { return m_Point; } }
        public Vector3 normal { get { return m_Normal; } }
        public float distance { get { return m_Distance; } }
        public Collider collider { get { return m_Collider; } }
        public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
    }

    public static partial class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        const float Margin = 0.02f;           // shapes this close still touch
        const float Slop = 0.005f;            // penetration left in place, so resting contacts persist
        const float MaxBodyPush = 0.2f;       // most two bodies are pushed apart in one step
        const float BodyPushShare = 0.5f;     // part of their overlap two bodies undo in one step
        /// <summary>
        /// Hits closing faster than BounceSpeed rebound at 0.2 of that speed here, with no material
        /// to change it; Unity's default material has a bounciness of 0, so nothing bounces there
        /// unless a material says so.
        /// </summary>
        const float Restitution = 0.2f;       // bounce of hits faster than BounceSpeed
        const float BounceSpeed = 1f;
        const float Friction = 0.6f;
        const float RollingResistance = 0.02f;
        const int SolverIterations = 8;
        const float JointStiffness = 0.2f;    // part of a joint's gap closed in one step

        static Dictionary<long, Touch> s_Touching = new Dictionary<long, Touch>();

        // ---- queries ----

        /// <summary>Every enabled collider (triggers too) whose shape meets the circle in the XY plane.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            var found = new List<Collider>();
            foreach (var collider in Engine.Live<Collider>())
            {
                if (!collider.enabled) continue;
                var s = collider.Shape();
                if (s != null && (s.ClosestPoint(position) - (Vector2)position).magnitude <= radius) found.Add(collider);
            }
            return found.ToArray();
        }

        /// <summary>
        /// Every enabled collider (triggers too) the ray meets in the XY plane within maxDistance, in no
        /// particular order; a collider holding the origin is not hit.
        /// </summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity)
        {
            var hits = new List<RaycastHit>();
            // Only the x and y of direction count, and t is measured along the plane, so
            // maxDistance limits the XY run of a tilted ray; Unity normalizes and measures along
            // the full 3D ray.
            Vector2 d = direction;
            if (d.sqrMagnitude < 1e-12f) return hits.ToArray();
            d = d.normalized;
            foreach (var collider in Engine.Live<Collider>())
            {
                if (!collider.enabled) continue;
                var s = collider.Shape();
                float t; Vector2 normal;
                if (s == null || !s.Raycast(origin, d, out t, out normal) || t > maxDistance) continue;
                hits.Add(new RaycastHit
                {
                    m_Point = new Vector3(origin.x + d.x * t, origin.y + d.y * t, origin.z),
                    m_Normal = normal, m_Distance = t, m_Collider = collider
                });
            }
            return hits.ToArray();
        }

        // ---- the step ----

        // Each fixed step: forces, gravity, drag and hinge motors change the velocities of the moving bodies
        // (not kinematic, object active). Contacts at the present poses push a moving body out of what it
        // touches (wholly out of colliders that don't move, part of the way for two moving bodies), and
        // impulses stop it along each contact point (bounce 0.2 for hits faster than 1 m/s, friction 0.6);
        // joints pull their anchors together. Then the bodies move and turn about their centers of mass,
        // OnCollisionExit and OnCollisionEnter go out, and joints held or hit too hard break. Bodies joined
        // by a joint don't collide.

        internal static void Simulate(float dt)
        {
            if (dt <= 0f) return;
            var bodies = new List<Body>();
            var bodyOf = new Dictionary<Rigidbody, Body>();
            foreach (var rb in Engine.Live<Rigidbody>())
            {
                if (rb.isKinematic) { rb.ClearForces(); continue; }
                var body = new Body { rb = rb };
                bodies.Add(body);
                bodyOf[rb] = body;
            }

            var shapes = new List<Shape>();
            foreach (var collider in Engine.Live<Collider>())
            {
                // Triggers are left out of the step altogether, so this stub sends no
                // OnTriggerEnter, OnTriggerStay or OnTriggerExit, unlike Unity, which sends them
                // when a trigger meets a collider with a body.
                if (!collider.enabled || collider.isTrigger) continue;
                var s = collider.Shape();
                if (s == null) continue;
                s.rb = collider.attachedRigidbody;
                Body body;
                if (s.rb != null && bodyOf.TryGetValue(s.rb, out body)) { s.body = body; body.shapes.Add(s); }
                shapes.Add(s);
            }

            var joints = new List<Joint>();
            var linked = new HashSet<long>();
            foreach (var joint in Engine.Live<Joint>())
            {
                if (joint.m_Broken) continue;
                joints.Add(joint);
                var own = joint.GetComponent<Rigidbody>();
                if (own != null && joint.connectedBody != null) linked.Add(PairKey(own, joint.connectedBody));
            }

            // velocities: forces, gravity, drag, hinge motors
            foreach (var body in bodies)
            {
                // Every moving body goes through this each step, however still it lies: nothing
                // sleeps here as resting bodies do in Unity, so gravity, drag and contacts act on
                // a body at rest on every step.
                var rb = body.rb;
                MassProperties(rb, body.shapes, out body.com, out float inertia);
                var c = rb.constraints;
                body.invM = (c & RigidbodyConstraints.FreezePosition) == RigidbodyConstraints.FreezePosition ? 0f : 1f / rb.mass;
                body.invI = (c & RigidbodyConstraints.FreezeRotationZ) != 0 ? 0f : 1f / inertia;
                var v = rb.m_Velocity + rb.m_VelocityChange + rb.m_Acceleration * dt;
                if (rb.useGravity) v += gravity * dt;
                v *= Mathf.Clamp01(1f - rb.drag * dt);
                var w = rb.m_AngularVelocity;
                w.z += rb.m_AngularChange + rb.m_AngularAcceleration * dt;
                w *= Mathf.Clamp01(1f - rb.angularDrag * dt);
                rb.m_Velocity = v; rb.m_AngularVelocity = w;
                rb.ClearForces();
            }
            foreach (var joint in joints)
            {
                var hinge = joint as HingeJoint;
                if (hinge == null || !hinge.useMotor) continue;
                var own = hinge.GetComponent<Rigidbody>();
                Body body;
                if (own == null || !bodyOf.TryGetValue(own, out body) || body.invI == 0f) continue;
                float sign = hinge.AxisSign;
                var connected = hinge.connectedBody;
                float other = connected != null && bodyOf.ContainsKey(connected) ? connected.m_AngularVelocity.z : 0f;
                float relative = (body.rb.m_AngularVelocity.z - other) * sign;
                float most = hinge.motor.force * dt * body.invI;
                body.rb.m_AngularVelocity.z += Mathf.Clamp(hinge.motor.targetVelocity * Mathf.Deg2Rad - relative, -most, most) * sign;
            }
            foreach (var body in bodies) Constrain(body);

            // contacts at the present poses: note the touches, push out, then solve the impulses
            var touching = new Dictionary<long, Touch>();
            var enters = new List<Touch>();
            var points = new List<Vector2>();
            var depths = new List<float>();
            var solver = new List<Point>();
            for (int i = 0; i < shapes.Count; i++)
            {
                var a = shapes[i];
                if (a.body == null) continue;
                for (int j = 0; j < shapes.Count; j++)
                {
                    var b = shapes[j];
                    if (j == i || (b.body != null && (j < i || b.body == a.body))) continue;
                    if (b.rb != null && linked.Contains(PairKey(a.rb, b.rb))) continue;
                    if (a.min.x > b.max.x + Margin || b.min.x > a.max.x + Margin || a.min.y > b.max.y + Margin || b.min.y > a.max.y + Margin) continue;
                    points.Clear(); depths.Clear();
                    Vector2 n; float depth;
                    if (!Collide(a, b, out n, out depth, points, depths)) continue;
                    var touch = Prepare(a, b, n, depth, points, depths, dt, solver);
                    long key = PairKey(a.collider, b.collider);
                    if (touching.ContainsKey(key)) continue;
                    touching[key] = touch;
                    if (!s_Touching.ContainsKey(key)) enters.Add(touch);
                }
            }

            // joints: the two bodies meet at the anchor (a fixed joint also keeps their angle)
            var links = new List<Link>();
            foreach (var joint in joints)
            {
                Body A, B = null;
                var other = joint.connectedBody;
                var own = joint.GetComponent<Rigidbody>();
                if (own == null || !bodyOf.TryGetValue(own, out A) || (other != null && !bodyOf.TryGetValue(other, out B) && !other.isKinematic)) continue;
                Vector2 pA = joint.transform.TransformPoint(joint.anchor);
                Vector2 pB = other != null ? other.transform.TransformPoint(joint.m_ConnectedAnchor) : joint.m_ConnectedAnchor;
                float turn = joint is FixedJoint ? -joint.AngleSinceStart() * Mathf.Deg2Rad * JointStiffness / dt : float.NaN;
                links.Add(new Link { joint = joint, A = A, B = B, rA = pA - A.com, rB = B != null ? pB - B.com : Vector2.zero, bias = (pB - pA) * (JointStiffness / dt), turn = turn });
            }

            Solve(solver, links);
            foreach (var body in bodies) Constrain(body);

            // move
            foreach (var body in bodies)
            {
                var t = body.rb.transform;
                var v = body.rb.m_Velocity;
                var w = body.rb.m_AngularVelocity;
                if (v != Vector3.zero) t.position += v * dt;
                float angle = w.magnitude * dt * Mathf.Rad2Deg;
                if (angle > 0f)
                {
                    var turn = Quaternion.AngleAxis(angle, w);
                    var com = new Vector3(body.com.x + v.x * dt, body.com.y + v.y * dt, t.position.z);
                    t.rotation = turn * t.rotation;
                    t.position = com + turn * (t.position - com);
                }
            }

            // messages: touches that ended, touches that began, joints broken by those hits
            var ended = new List<Touch>();
            foreach (var pair in s_Touching)
                if (!touching.ContainsKey(pair.Key)) ended.Add(pair.Value);
            s_Touching = touching;
            // Only Exit and Enter go out; a touch that lasts gets no OnCollisionStay here, whereas
            // Unity sends it on each step the contact holds.
            foreach (var touch in ended) Deliver(touch, "OnCollisionExit", false);
            foreach (var touch in enters) Deliver(touch, "OnCollisionEnter", true);
            foreach (var l in links)
                if (l.joint != null && l.impulse.magnitude / dt > l.joint.breakForce) l.joint.Break(l.impulse.magnitude / dt);
            foreach (var touch in enters)
            {
                float force = touch.relativeVelocity.magnitude / dt;
                foreach (var joint in joints)
                {
                    var own = joint.GetComponent<Rigidbody>();
                    if (joint.m_Broken || own == null || !bodyOf.ContainsKey(own) || (own != touch.bodyA && own != touch.bodyB)) continue;
                    if (own.mass * force > joint.breakForce) joint.Break(own.mass * force);
                }
            }
        }

        static void Constrain(Body body)
        {
            var rb = body.rb;
            var c = rb.constraints;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) rb.m_Velocity.x = 0f;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) rb.m_Velocity.y = 0f;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) rb.m_Velocity.z = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationX) != 0) rb.m_AngularVelocity.x = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationY) != 0) rb.m_AngularVelocity.y = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) rb.m_AngularVelocity.z = 0f;
            float most = rb.maxAngularVelocity;
            if (rb.m_AngularVelocity.sqrMagnitude > most * most) rb.m_AngularVelocity = rb.m_AngularVelocity.normalized * most;
        }

        // Notes the touch, pushes the bodies apart and sets up one solver point per contact point.
        static Touch Prepare(Shape a, Shape b, Vector2 n, float depth, List<Vector2> points, List<float> depths, float dt, List<Point> solver)
        {
            Body A = a.body, B = b.body;
            var touch = new Touch
            {
                a = a.collider, b = b.collider, bodyA = a.rb, bodyB = b.rb, normal = n,
                relativeVelocity = A.rb.m_Velocity - (B != null ? B.rb.m_Velocity : Vector3.zero),
                points = new Vector3[points.Count]
            };
            var tangent = new Vector2(-n.y, n.x);
            for (int i = 0; i < points.Count; i++)
            {
                touch.points[i] = new Vector3(points[i].x, points[i].y, a.z);
                var point = new Point { A = A, B = B, n = n, t = tangent, rA = points[i] - A.com, rB = B != null ? points[i] - B.com : Vector2.zero };
                point.kn = Mass(A, point.rA, n) + Mass(B, point.rB, n);
                point.kt = Mass(A, point.rA, tangent) + Mass(B, point.rB, tangent);
                if (point.kn <= 0f) continue;
                float vn = Vector2.Dot(VelocityAt(A, point.rA) - VelocityAt(B, point.rB), n);
                // Not yet touching: let it close the gap this step. Touching: stop it, or bounce a hard hit.
                point.target = depths[i] < 0f ? depths[i] / dt : vn < -BounceSpeed ? -Restitution * vn : 0f;
                point.rolling = !a.box || (B != null && !b.box);
                solver.Add(point);
            }

            float push = depth - Slop;
            if (push > 0f)
            {
                if (B == null) Translate(A, n * push);
                else if (A.invM + B.invM > 0f)
                {
                    push = Math.Min(push * BodyPushShare, MaxBodyPush);
                    float share = A.invM / (A.invM + B.invM);
                    Translate(A, n * (push * share));
                    Translate(B, n * (-push * (1f - share)));
                }
            }
            return touch;
        }

        // Sequential impulses: the normal impulse of each point only pushes, friction is bounded by it.
        static void Solve(List<Point> solver, List<Link> links)
        {
            for (int iteration = 0; iteration < SolverIterations; iteration++)
            {
                foreach (var l in links) Hold(l);
                foreach (var p in solver)
                {
                    float vn = Vector2.Dot(VelocityAt(p.A, p.rA) - VelocityAt(p.B, p.rB), p.n);
                    float jn = Math.Max(p.jn + (p.target - vn) / p.kn, 0f);
                    float dj = jn - p.jn;
                    p.jn = jn;
                    Apply(p.A, p.n * dj, p.rA); Apply(p.B, p.n * -dj, p.rB);
                    if (p.kt <= 0f) continue;
                    float vt = Vector2.Dot(VelocityAt(p.A, p.rA) - VelocityAt(p.B, p.rB), p.t);
                    float jt = Mathf.Clamp(p.jt - vt / p.kt, -Friction * p.jn, Friction * p.jn);
                    dj = jt - p.jt;
                    p.jt = jt;
                    Apply(p.A, p.t * dj, p.rA); Apply(p.B, p.t * -dj, p.rB);
                }
            }
            foreach (var p in solver)
            {
                if (p.jn <= 0f || !p.rolling) continue;
                // When a contact with a sphere on either side (a static sphere only as the first
                // shape's partner excluded) carried a push, both its moving bodies lose 2% of
                // their z spin this step; PhysX has no such rolling resistance, so in Unity only
                // angularDrag slows a rolling ball.
                p.A.rb.m_AngularVelocity.z *= 1f - RollingResistance;
                if (p.B != null) p.B.rb.m_AngularVelocity.z *= 1f - RollingResistance;
            }
        }

        // A point constraint: the impulse that gives the anchors the relative velocity closing their gap.
        static void Hold(Link l)
        {
            Body A = l.A, B = l.B;
            float mB = B != null ? B.invM : 0f, iB = B != null ? B.invI : 0f, m = A.invM + mB;
            float k11 = m + A.invI * l.rA.y * l.rA.y + iB * l.rB.y * l.rB.y, k22 = m + A.invI * l.rA.x * l.rA.x + iB * l.rB.x * l.rB.x;
            float k12 = -A.invI * l.rA.x * l.rA.y - iB * l.rB.x * l.rB.y, det = k11 * k22 - k12 * k12;
            var dv = VelocityAt(B, l.rB) - VelocityAt(A, l.rA) + l.bias;
            if (det > 1e-12f)
            {
                var j = new Vector2((k22 * dv.x - k12 * dv.y) / det, (k11 * dv.y - k12 * dv.x) / det);
                Apply(A, j, l.rA); Apply(B, -j, l.rB);
                l.impulse += j;
            }
            if (float.IsNaN(l.turn) || A.invI + iB <= 0f) return;
            float dw = (l.turn - (A.rb.m_AngularVelocity.z - (B != null ? B.rb.m_AngularVelocity.z : 0f))) / (A.invI + iB);
            A.rb.m_AngularVelocity.z += A.invI * dw;
            if (B != null) B.rb.m_AngularVelocity.z -= iB * dw;
        }

        static Vector2 VelocityAt(Body body, Vector2 r)
        {
            if (body == null) return Vector2.zero;
            float w = body.rb.m_AngularVelocity.z;
            return new Vector2(body.rb.m_Velocity.x - w * r.y, body.rb.m_Velocity.y + w * r.x);
        }

        static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }

        static float Mass(Body body, Vector2 r, Vector2 direction)
        {
            if (body == null) return 0f;
            float rn = Cross(r, direction);
            return body.invM + body.invI * rn * rn;
        }

        static void Apply(Body body, Vector2 impulse, Vector2 r)
        {
            if (body == null) return;
            body.rb.m_Velocity += (Vector3)(impulse * body.invM);
            body.rb.m_AngularVelocity.z += body.invI * Cross(r, impulse);
        }

        static void Translate(Body body, Vector2 delta)
        {
            if (body.invM == 0f) return;
            var c = body.rb.constraints;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) delta.x = 0f;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) delta.y = 0f;
            body.rb.transform.position += (Vector3)delta;
            body.com += delta;
            foreach (var s in body.shapes) s.Move(delta);
        }

        static void Deliver(Touch touch, string message, bool enter)
        {
            var toA = new Collision { m_Collider = touch.b, m_Rigidbody = touch.bodyB, m_RelativeVelocity = touch.relativeVelocity };
            var toB = new Collision { m_Collider = touch.a, m_Rigidbody = touch.bodyA, m_RelativeVelocity = -touch.relativeVelocity };
            if (enter)
            {
                toA.m_Contacts = new ContactPoint[touch.points.Length];
                toB.m_Contacts = new ContactPoint[touch.points.Length];
                for (int i = 0; i < touch.points.Length; i++)
                {
                    toA.m_Contacts[i] = new ContactPoint { m_Point = touch.points[i], m_Normal = touch.normal };
                    toB.m_Contacts[i] = new ContactPoint { m_Point = touch.points[i], m_Normal = -(Vector3)touch.normal };
                }
            }
            Send(touch.a, touch.bodyA, message, toA);
            Send(touch.b, touch.bodyB, message, toB);
        }

        // To the collider's object and, when it differs, to its body's object.
        static void Send(Collider collider, Rigidbody body, string message, Collision collision)
        {
            var go = collider.gameObject;
            if (!collider.m_Destroyed && go != null && go.activeInHierarchy) go.SendMessage(message, collision, SendMessageOptions.DontRequireReceiver);
            if (body != null && body.gameObject != go && body.gameObject.activeInHierarchy)
                body.gameObject.SendMessage(message, collision, SendMessageOptions.DontRequireReceiver);
        }

        static long PairKey(Object a, Object b)
        {
            long x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x << 32) ^ (uint)y : (y << 32) ^ (uint)x;
        }

        // ---- shapes ----

        internal static List<Shape> ShapesOf(Rigidbody rb)
        {
            var list = new List<Shape>();
            foreach (var collider in rb.GetComponentsInChildren<Collider>())
            {
                if (!collider.enabled || collider.isTrigger || collider.attachedRigidbody != rb) continue;
                var s = collider.Shape();
                if (s != null) list.Add(s);
            }
            return list;
        }

        // Center of mass (set, or the area-weighted middle of the colliders) and the moment about z.
        internal static void MassProperties(Rigidbody rb, List<Shape> shapes, out Vector2 com, out float inertia)
        {
            float total = 0f;
            var sum = Vector2.zero;
            // Each collider weighs by its area in the XY plane (πr² for a sphere, 4·hx·hy for a
            // box) and only the moment about z is found; Unity spreads the mass by collider volume
            // and keeps a full 3D inertia tensor.
            foreach (var s in shapes) { total += s.area; sum += s.c * s.area; }
            Vector3 set;
            if (rb.HasCenterOfMass(out set)) com = set;
            else com = total > 0f ? sum / total : (Vector2)rb.transform.position;
            inertia = 0f;
            if (total > 0f)
                foreach (var s in shapes)
                    inertia += rb.mass * s.area / total * (s.spread + (s.c - com).sqrMagnitude);
            inertia = Math.Max(inertia, rb.mass * 1e-3f);
        }

        internal static Vector2 ClosestPoint(Rigidbody rb, Vector3 position)
        {
            Vector2 best = rb.worldCenterOfMass;
            float bestDistance = float.MaxValue;
            foreach (var s in ShapesOf(rb))
            {
                var q = s.ClosestPoint(position);
                float d = (q - (Vector2)position).sqrMagnitude;
                if (d < bestDistance) { bestDistance = d; best = q; }
            }
            return best;
        }

        // n points from b to a; depth > 0 is overlap; each contact point has its own depth.
        static bool Collide(Shape a, Shape b, out Vector2 n, out float depth, List<Vector2> points, List<float> depths)
        {
            if (!a.box && !b.box)
            {
                var d = a.c - b.c;
                float distance = d.magnitude;
                n = distance > 1e-6f ? d / distance : Vector2.up;
                depth = a.r + b.r - distance;
                points.Add(b.c + n * b.r); depths.Add(depth);
                return depth > -Margin;
            }
            if (!a.box || !b.box)
            {
                var circle = a.box ? b : a;
                var box = a.box ? a : b;
                bool hit = CircleBox(circle, box, out n, out depth, points);
                if (a.box) n = -n;
                depths.Add(depth);
                return hit;
            }
            return BoxBox(a, b, out n, out depth, points, depths);
        }

        static bool CircleBox(Shape circle, Shape box, out Vector2 n, out float depth, List<Vector2> points)
        {
            var rel = circle.c - box.c;
            float lx = Vector2.Dot(rel, box.ax), ly = Vector2.Dot(rel, box.ay);
            if (Math.Abs(lx) <= box.hx && Math.Abs(ly) <= box.hy)
            {
                float px = box.hx - Math.Abs(lx), py = box.hy - Math.Abs(ly);
                if (px < py)
                {
                    n = box.ax * Mathf.Sign(lx); depth = px + circle.r;
                    points.Add(box.c + n * box.hx + box.ay * ly);
                }
                else
                {
                    n = box.ay * Mathf.Sign(ly); depth = py + circle.r;
                    points.Add(box.c + n * box.hy + box.ax * lx);
                }
                return true;
            }
            var q = box.ClosestPoint(circle.c);
            var d = circle.c - q;
            float distance = d.magnitude;
            n = distance > 1e-6f ? d / distance : Vector2.up;
            depth = circle.r - distance;
            points.Add(q);
            return depth > -Margin;
        }

        static bool BoxBox(Shape a, Shape b, out Vector2 n, out float depth, List<Vector2> points, List<float> depths)
        {
            var d = a.c - b.c;
            n = Vector2.up; depth = float.MaxValue;
            foreach (var u in new[] { a.ax, a.ay, b.ax, b.ay })
            {
                float overlap = a.Extent(u) + b.Extent(u) - Math.Abs(Vector2.Dot(d, u));
                if (overlap < -Margin) return false;
                if (overlap < depth) { depth = overlap; n = Vector2.Dot(d, u) >= 0f ? u : -u; }
            }
            float ea = a.Extent(n), eb = b.Extent(n);
            foreach (var v in a.Corners()) if (b.Holds(v, Margin)) { points.Add(v); depths.Add(eb - Vector2.Dot(v - b.c, n)); }
            foreach (var v in b.Corners()) if (a.Holds(v, Margin)) { points.Add(v); depths.Add(ea + Vector2.Dot(v - a.c, n)); }
            if (points.Count == 0) { points.Add(a.c - n * (ea - depth * 0.5f)); depths.Add(depth); }
            return true;
        }

        internal sealed class Shape
        {
            public Collider collider;
            public Rigidbody rb;
            public Body body;
            public bool box;
            public Vector2 c, ax = Vector2.right, ay = Vector2.up, min, max;
            public float r, hx, hy, z, depth, area, spread;

            public Shape(Collider collider, Vector3 center, float radius)
            {
                this.collider = collider; c = center; z = center.z; r = radius; depth = radius * 2f;
                area = Mathf.PI * r * r; spread = 0.4f * r * r;
                min = c - new Vector2(r, r); max = c + new Vector2(r, r);
            }

            public Shape(Collider collider, Vector3 center, Vector2 ax, Vector2 ay, float hx, float hy, float depth)
            {
                this.collider = collider; box = true; c = center; z = center.z; this.ax = ax; this.ay = ay;
                this.hx = hx; this.hy = hy; this.depth = depth;
                area = Math.Max(4f * hx * hy, 1e-6f); spread = (hx * hx + hy * hy) / 3f;
                var e = new Vector2(Extent(Vector2.right), Extent(Vector2.up));
                min = c - e; max = c + e;
            }

            public float Extent(Vector2 u) { return hx * Math.Abs(Vector2.Dot(ax, u)) + hy * Math.Abs(Vector2.Dot(ay, u)); }

            public void Move(Vector2 delta) { c += delta; min += delta; max += delta; }

            public IEnumerable<Vector2> Corners()
            {
                Vector2 x = ax * hx, y = ay * hy;
                yield return c + x + y; yield return c + x - y; yield return c - x - y; yield return c - x + y;
            }

            public bool Holds(Vector2 p, float tolerance)
            {
                var rel = p - c;
                return Math.Abs(Vector2.Dot(rel, ax)) <= hx + tolerance && Math.Abs(Vector2.Dot(rel, ay)) <= hy + tolerance;
            }

            public Vector2 ClosestPoint(Vector2 p)
            {
                var rel = p - c;
                if (!box)
                {
                    float distance = rel.magnitude;
                    return distance <= r ? p : c + rel * (r / distance);
                }
                float lx = Mathf.Clamp(Vector2.Dot(rel, ax), -hx, hx), ly = Mathf.Clamp(Vector2.Dot(rel, ay), -hy, hy);
                return c + ax * lx + ay * ly;
            }

            // d is a unit direction; t the distance to the entry point.
            public bool Raycast(Vector2 origin, Vector2 d, out float t, out Vector2 normal)
            {
                t = 0f; normal = Vector2.zero;
                var rel = origin - c;
                if (!box)
                {
                    float b = Vector2.Dot(rel, d), cc = rel.sqrMagnitude - r * r;
                    if (cc <= 0f) return false;
                    float disc = b * b - cc;
                    if (b > 0f || disc < 0f) return false;
                    t = -b - (float)Math.Sqrt(disc);
                    normal = (rel + d * t) / r;
                    return true;
                }
                float ox = Vector2.Dot(rel, ax), oy = Vector2.Dot(rel, ay);
                if (Math.Abs(ox) <= hx && Math.Abs(oy) <= hy) return false;
                float dx = Vector2.Dot(d, ax), dy = Vector2.Dot(d, ay);
                float near = float.MinValue, far = float.MaxValue;
                if (!Slab(ox, dx, hx, ref near, ref far, ax, ref normal) || !Slab(oy, dy, hy, ref near, ref far, ay, ref normal)) return false;
                if (near < 0f) return false;
                t = near;
                return true;
            }

            static bool Slab(float o, float d, float h, ref float near, ref float far, Vector2 axis, ref Vector2 normal)
            {
                if (Math.Abs(d) < 1e-9f) return Math.Abs(o) <= h;
                float t1 = (-h - o) / d, t2 = (h - o) / d;
                var n = -axis;
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; n = axis; }
                if (t1 > near) { near = t1; normal = n; }
                far = Math.Min(far, t2);
                return near <= far;
            }
        }

        internal sealed class Body
        {
            public Rigidbody rb;
            public readonly List<Shape> shapes = new List<Shape>();
            public Vector2 com;
            public float invM, invI;
        }

        sealed class Link
        {
            public Joint joint;
            public Body A, B;
            public Vector2 rA, rB, bias, impulse;
            public float turn;
        }

        sealed class Point
        {
            public Body A, B;
            public Vector2 n, t, rA, rB;
            public float kn, kt, target, jn, jt;
            public bool rolling;
        }

        sealed class Touch
        {
            public Collider a, b;
            public Rigidbody bodyA, bodyB;
            public Vector2 normal;
            public Vector3 relativeVelocity;
            public Vector3[] points;
        }
    }
}
