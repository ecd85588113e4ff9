// Stand-in for Unity's physics (Unity cannot be had here): gravity and rigidbody motion, upright
// capsules pushed out of boxes (rotated boxes too), trigger boxes, and SphereCast against boxes.
// No friction, scale or step-up.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 normal;
        public Transform transform;
    }

    public static class Physics
    {
        public static Vector3 gravity = new(0, -9.81f, 0);
        internal static readonly HashSet<(Collider, Collider)> touching = new();

        // Boxes that the sphere already overlaps at its start are not hit; triggers neither.
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            float nearest = float.MaxValue;
            // Unity's casts hit triggers by default, as Physics.queriesHitTriggers starts true;
            // this stub always skips them.
            foreach (var box in Boxes().Where(b => !b.isTrigger))
            {
                float Gap(float t) => Distance(box, origin + direction * t);
                if (Gap(0) <= radius + 1e-4f) continue;
                float closest = Minimize(Gap, 0, maxDistance), lo = 0, hi = closest;
                if (Gap(closest) > radius) continue;
                for (int i = 0; i < 30; i++)
                {
                    float mid = (lo + hi) / 2;
                    if (Gap(mid) > radius) lo = mid; else hi = mid;
                }
                if (hi >= nearest) continue;
                nearest = hi;
                Vector3 centre = origin + direction * hi;
                hitInfo = new RaycastHit { normal = (centre - Closest(box, centre)).normalized, transform = box.transform };
            }
            return nearest < float.MaxValue;
        }

        internal static void Simulate()
        {
            float dt = Time.deltaTime;
            foreach (var body in Engine.components.OfType<Rigidbody>())
            {
                if (body.target is Vector3 target)
                {
                    body.velocity = (target - body.position) / dt;
                    body.position = target;
                }
                else if (body.isKinematic) body.velocity = Vector3.zero;
                else
                {
                    body.velocity += gravity * dt + body.velocityChange;
                    body.position += body.velocity * dt;
                }
                body.target = null;
                body.velocityChange = Vector3.zero;
            }
            foreach (var capsule in Engine.components.OfType<CapsuleCollider>())
            {
                var body = capsule.GetComponent<Rigidbody>();
                foreach (var box in Boxes())
                {
                    Vector3 centre = body.position, axis = Vector3.up * Mathf.Max(0, capsule.height / 2 - capsule.radius);
                    Vector3 Core(float t) => centre + axis * (2 * t - 1);
                    Vector3 point = Core(Minimize(t => Distance(box, Core(t)), 0, 1)), surface = Closest(box, point);
                    float gap = (point - surface).magnitude;
                    if (box.isTrigger)
                    {
                        if (gap >= capsule.radius) touching.Remove((box, capsule));
                        else if (touching.Add((box, capsule)))
                            foreach (var behaviour in box.gameObject.components.OfType<MonoBehaviour>().ToList())
                                Engine.Send(behaviour, "OnTriggerEnter", capsule);
                        continue;
                    }
                    // A capsule whose core line is already inside a box is left there.
                    if (gap >= capsule.radius || gap == 0) continue;
                    Vector3 normal = (point - surface) / gap;
                    body.position += normal * (capsule.radius - gap);
                    // Speed into the box is lost, relative to the box's own body.
                    Vector3 boxVelocity = box.GetComponent<Rigidbody>()?.velocity ?? Vector3.zero;
                    body.velocity -= normal * Mathf.Min(0, Vector3.Dot(body.velocity - boxVelocity, normal));
                }
            }
        }

        static List<BoxCollider> Boxes() => Engine.components.OfType<BoxCollider>().ToList();

        static Vector3 Closest(BoxCollider box, Vector3 point)
        {
            Quaternion rotation = box.transform.rotation;
            Vector3 local = Quaternion.Inverse(rotation) * (point - box.transform.position), half = box.size / 2;
            local = new Vector3(Math.Clamp(local.x, -half.x, half.x), Math.Clamp(local.y, -half.y, half.y), Math.Clamp(local.z, -half.z, half.z));
            return box.transform.position + rotation * local;
        }

        static float Distance(BoxCollider box, Vector3 point) => (point - Closest(box, point)).magnitude;

        // The distance to a box along a line is convex, so a ternary search finds its least point.
        static float Minimize(Func<float, float> f, float lo, float hi)
        {
            for (int i = 0; i < 40; i++)
            {
                float a = lo + (hi - lo) / 3, b = hi - (hi - lo) / 3;
                if (f(a) <= f(b)) hi = b; else lo = a;
            }
            return (lo + hi) / 2;
        }
    }
}
