// Stand-in for Unity's physics, kept plain: Rigidbody integrates gravity, forces and drag (no
// angular motion); BoxCollider is an axis-aligned box scaled by its transform. A body's position
// that enters a solid box is pushed out through the nearest face, its velocity into that face is
// removed and OnCollisionEnter is sent on first contact; entering a trigger box sends
// OnTriggerEnter to both sides. Physics.Raycast returns the nearest box hit.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Only Force and Acceleration exist here; Unity also has Impulse and VelocityChange.
    /// </summary>
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public float drag;
        public bool useGravity = true;
        public bool isKinematic;
        public Vector3 velocity;

        [NonSerialized] internal Vector3 acceleration;
        [NonSerialized] internal HashSet<Collider> contacts = new HashSet<Collider>();
        [NonSerialized] internal HashSet<Collider> inside = new HashSet<Collider>();

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            acceleration += mode == ForceMode.Acceleration ? force : force / mass;
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            AddForce(transform.TransformDirection(force), mode);
        }

        public void AddRelativeForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddRelativeForce(new Vector3(x, y, z), mode);
        }

        /// <summary>
        /// The force moves the body; the turn it would give is left out.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
        }

        /// <summary>
        /// Accepted without angular motion.
        /// </summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        private void Box(out Vector3 min, out Vector3 max)
        {
            Vector3 middle = transform.position + Vector3.Scale(transform.lossyScale, center);
            Vector3 scaled = Vector3.Scale(transform.lossyScale, size);
            Vector3 half = new Vector3(Math.Abs(scaled.x), Math.Abs(scaled.y), Math.Abs(scaled.z)) / 2;
            min = middle - half;
            max = middle + half;
        }

        internal bool Contains(Vector3 point)
        {
            Box(out Vector3 min, out Vector3 max);
            return point.x > min.x && point.x < max.x && point.y > min.y && point.y < max.y && point.z > min.z && point.z < max.z;
        }

        /// <summary>
        /// Moves the point onto the nearest face and returns that face's outward normal.
        /// </summary>
        internal Vector3 PushOut(ref Vector3 point)
        {
            Box(out Vector3 min, out Vector3 max);
            float nearest = float.MaxValue;
            Vector3 normal = Vector3.zero;
            Vector3 moved = point;

            for (int axis = 0; axis < 3; axis++)
            {
                for (int side = -1; side <= 1; side += 2)
                {
                    float face = side < 0 ? min[axis] : max[axis];
                    float depth = Math.Abs(face - point[axis]);

                    if (depth < nearest)
                    {
                        nearest = depth;
                        moved = point;
                        moved[axis] = face;
                        normal = Vector3.zero;
                        normal[axis] = side;
                    }
                }
            }

            point = moved;
            return normal;
        }

        /// <summary>
        /// Slab test of a ray (unit direction) against the box; a ray starting inside hits nothing.
        /// </summary>
        internal bool Hit(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            Box(out Vector3 min, out Vector3 max);
            float enter = float.NegativeInfinity;
            float exit = float.PositiveInfinity;
            int enterAxis = 0;
            distance = 0;
            normal = Vector3.zero;

            for (int axis = 0; axis < 3; axis++)
            {
                if (Math.Abs(direction[axis]) < 1e-8f)
                {
                    if (origin[axis] < min[axis] || origin[axis] > max[axis])
                    {
                        return false;
                    }

                    continue;
                }

                float t1 = (min[axis] - origin[axis]) / direction[axis];
                float t2 = (max[axis] - origin[axis]) / direction[axis];

                if (Math.Min(t1, t2) > enter)
                {
                    enter = Math.Min(t1, t2);
                    enterAxis = axis;
                }

                exit = Math.Min(exit, Math.Max(t1, t2));
            }

            if (enter > exit || enter < 0)
            {
                return false;
            }

            distance = enter;
            normal[enterAxis] = -Math.Sign(direction[enterAxis]);
            return true;
        }
    }

    /// <summary>
    /// Only collider and impulse are filled in this stub; Unity's Collision also gives the other
    /// object, contact points and relative velocity.
    /// </summary>
    public class Collision
    {
        public Collider collider;
        public Vector3 impulse;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int value)
        {
            return new LayerMask { value = value };
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            Vector3 unit = direction.normalized;

            foreach (BoxCollider box in Engine.Active<BoxCollider>())
            {
                if ((layerMask & 1 << box.gameObject.layer) != 0
                    && box.Hit(origin, unit, out float distance, out Vector3 normal)
                    && distance <= maxDistance && (!found || distance < hitInfo.distance))
                {
                    found = true;
                    hitInfo = new RaycastHit { point = origin + unit * distance, normal = normal, distance = distance, collider = box };
                }
            }

            return found;
        }

        internal static void Simulate(float deltaTime)
        {
            List<BoxCollider> boxes = Engine.Active<BoxCollider>().ToList();

            foreach (Rigidbody body in Engine.Active<Rigidbody>().ToList())
            {
                // Kinematic bodies are skipped entirely, so they neither move nor raise trigger
                // messages, unlike Unity, which still sends trigger events for kinematic bodies.
                if (!body.isKinematic)
                {
                    Move(body, boxes, deltaTime);
                }

                body.acceleration = Vector3.zero;
            }
        }

        private static void Move(Rigidbody body, List<BoxCollider> boxes, float deltaTime)
        {
            Vector3 velocity = body.velocity + ((body.useGravity ? gravity : Vector3.zero) + body.acceleration) * deltaTime;
            velocity *= Math.Max(0, 1 - body.drag * deltaTime);
            Vector3 position = body.position + velocity * deltaTime;
            var touching = new HashSet<Collider>();
            var within = new HashSet<Collider>();
            var entered = new List<Collider>();
            var hits = new List<Collision>();

            // The body is tested as a single point at its position, not by the shape of its own
            // collider as in Unity.
            foreach (BoxCollider box in boxes)
            {
                if (OwnCollider(body, box) || !box.Contains(position))
                {
                    continue;
                }

                if (box.isTrigger)
                {
                    within.Add(box);

                    if (!body.inside.Contains(box))
                    {
                        entered.Add(box);
                    }

                    continue;
                }

                Vector3 normal = box.PushOut(ref position);
                float into = Math.Min(0, Vector3.Dot(velocity, normal));
                velocity -= normal * into;
                touching.Add(box);

                if (!body.contacts.Contains(box))
                {
                    hits.Add(new Collision { collider = box, impulse = normal * (-into * body.mass) });
                }
            }

            body.velocity = velocity;
            body.position = position;
            body.contacts = touching;
            body.inside = within;
            Collider own = body.GetComponent<Collider>();

            foreach (Collision hit in hits)
            {
                // OnCollisionEnter goes only to the body's object and no OnCollisionStay or
                // OnCollisionExit ever follows, while Unity sends collision messages to both
                // objects and for staying and leaving as well.
                Engine.Send(body.gameObject, "OnCollisionEnter", hit);
            }

            // Leaving a trigger only drops it from body.inside; no OnTriggerExit is sent, unlike
            // Unity.
            foreach (Collider trigger in entered)
            {
                Engine.Send(trigger.gameObject, "OnTriggerEnter", own);
                Engine.Send(body.gameObject, "OnTriggerEnter", trigger);
            }
        }

        private static bool OwnCollider(Rigidbody body, Collider collider)
        {
            for (Transform t = collider.transform; t != null; t = t.parent)
            {
                if (t == body.transform)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
