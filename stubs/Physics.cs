// Stand-in for the Unity engine's physics: axis-aligned boxes, a box-shaped CharacterController,
// rays and sphere checks. No rigidbodies, rotation or scale.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        // The layer table, filled by the host.
        public static readonly string[] layerNames = new string[32];
        public int value;
        public static int NameToLayer(string name) => Array.IndexOf(layerNames, name);
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        public override string ToString() => value.ToString();
    }

    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public abstract class Collider : Component
    {
        public bool isTrigger;
        public Vector3 center;
        internal abstract Vector3 size { get; }
        internal Vector3 min => transform.position + center - size / 2;
        internal Vector3 max => transform.position + center + size / 2;

        // Touching is not overlapping.
        internal bool Overlaps(Vector3 otherMin, Vector3 otherMax)
        {
            const float skin = 1e-4f;
            for (int i = 0; i < 3; i++)
            {
                if (min[i] >= otherMax[i] - skin || max[i] <= otherMin[i] + skin)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 boxSize = Vector3.one;
        internal override Vector3 size => boxSize;
    }

    public class CharacterController : Collider
    {
        public float height = 2, radius = 0.5f;
        public bool enabled = true;
        public Vector3 velocity { get; private set; }
        internal override Vector3 size => new Vector3(radius * 2, height, radius * 2);

        // Slides along each axis in turn and stops at solid boxes.
        public void Move(Vector3 motion)
        {
            // Move returns nothing here, where the engine returns CollisionFlags, and slopes, step
            // offset and skin width are not modelled.
            if (!enabled)
            {
                return;
            }
            var start = transform.position;
            for (int axis = 0; axis < 3; axis++)
            {
                var position = transform.position;
                position[axis] += motion[axis];
                transform.position = position;
                foreach (var box in Physics.Solid().Where(c => c != this && c.Overlaps(min, max)))
                {
                    position[axis] = motion[axis] > 0 ? box.min[axis] - center[axis] - size[axis] / 2 : box.max[axis] - center[axis] + size[axis] / 2;
                    transform.position = position;
                }
            }
            velocity = (transform.position - start) / Time.deltaTime;
            Physics.SendTriggerEnters(this);
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public static class Physics
    {
        static readonly Dictionary<CharacterController, List<Collider>> _contacts = new Dictionary<CharacterController, List<Collider>>();

        internal static IEnumerable<Collider> All() => Engine.ActiveComponents().OfType<Collider>();

        internal static IEnumerable<Collider> Solid() => All().Where(c => !c.isTrigger);

        internal static void ClearContacts() => _contacts.Clear();

        // A trigger box sends OnTriggerEnter when it is entered, and again after it has been left.
        internal static void SendTriggerEnters(CharacterController controller)
        {
            var inside = All().Where(c => c.isTrigger && c.Overlaps(controller.min, controller.max)).ToList();
            var before = _contacts.GetValueOrDefault(controller, new List<Collider>());
            _contacts[controller] = inside;
            foreach (var trigger in inside.Except(before))
            {
                // Only the controller's own behaviours get the message, where the engine also
                // sends OnTriggerEnter to the trigger's object.
                foreach (var behaviour in controller.gameObject.components.OfType<MonoBehaviour>().ToList())
                {
                    Engine.Send(behaviour, "OnTriggerEnter", trigger);
                }
            }
        }

        // The nearest box within range, skipping one the ray starts inside.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask = -1)
        {
            hit = default;
            hit.distance = float.MaxValue;
            // The default mask of -1 takes every layer, where the engine's default skips the
            // Ignore Raycast layer.
            foreach (var box in All().Where(c => (layerMask & 1 << c.gameObject.layer) != 0))
            {
                float near = 0, far = maxDistance;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    // Dividing by the direction's components measures distance in lengths of
                    // direction, where the engine normalizes the direction first.
                    float a = (box.min[i] - origin[i]) / direction[i], b = (box.max[i] - origin[i]) / direction[i];
                    near = Math.Max(near, Math.Min(a, b));
                    far = Math.Min(far, Math.Max(a, b));
                }
                if (near <= far && near > 0 && near < hit.distance)
                {
                    hit.collider = box;
                    hit.distance = near;
                }
            }
            return hit.collider != null;
        }

        // Tests solid boxes on the mask's layers (and triggers only with Collide).
        public static bool CheckSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction query)
        {
            return All().Any(box =>
            {
                // UseGlobal skips triggers here, where the engine follows
                // Physics.queriesHitTriggers, which is true by default.
                if ((layerMask & 1 << box.gameObject.layer) == 0 || box.isTrigger && query != QueryTriggerInteraction.Collide)
                {
                    return false;
                }
                float distance = 0;
                for (int i = 0; i < 3; i++)
                {
                    float d = Math.Max(0, Math.Max(box.min[i] - position[i], position[i] - box.max[i]));
                    distance += d * d;
                }
                return distance <= radius * radius;
            });
        }
    }
}
