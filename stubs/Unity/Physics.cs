// Stand-in for Unity's 3D physics queries (UnityEngine): layers and layer masks, the colliders the
// scripts and the host put on objects, and the queries the scripts make. There is no simulation:
// OverlapSphere and CheckSphere measure the distance from the query centre to each enabled collider
// on an active object whose layer is in the mask; Raycast intersects the ray with sphere, capsule
// (as a sphere) and box colliders. OnTriggerEnter/OnTriggerExit are sent by the core's Engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A set of layers as a bit mask. The layer names come from a fixed table (the engine's
    /// built-in layers and the project's own ones); the host may name more with SetLayerName.
    /// </summary>
    [Serializable]
    public struct LayerMask
    {
        [SerializeField]
        private int m_Mask;

        private static readonly string[] layerNames = CreateLayerNames();

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask = new LayerMask();
            mask.m_Mask = intVal;
            return mask;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            if (layerNames == null)
            {
                return mask;
            }
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }

        /// <summary>The layer's number, or -1 when no layer has that name.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            lock (layerNames)
            {
                for (int i = 0; i < layerNames.Length; i++)
                {
                    if (layerNames[i] == layerName)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>The layer's name, or an empty string for a layer without one.</summary>
        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer >= layerNames.Length)
            {
                return "";
            }
            lock (layerNames)
            {
                return layerNames[layer] ?? "";
            }
        }

        /// <summary>
        /// For the host: names a layer (0 to 31), as the project's tag and layer settings would.
        /// A null or empty name clears it.
        /// </summary>
        public static void SetLayerName(int layer, string layerName)
        {
            if (layer < 0 || layer >= layerNames.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(layer), "A layer is a number from 0 to 31.");
            }
            lock (layerNames)
            {
                layerNames[layer] = string.IsNullOrEmpty(layerName) ? null : layerName;
            }
        }

        private static string[] CreateLayerNames()
        {
            string[] names = new string[32];
            // The engine's built-in layers.
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            // The project's layers, numbered as the scripts' layer constants expect them
            // (ResourceDetector, PlayerAnimationsEvents, ShipCellManager).
            names[8] = "Resource";
            names[9] = "Player";
            names[10] = "Enemy";
            names[11] = "LootBox";
            names[12] = "RestorableObject";
            names[13] = "TechResource";
            names[14] = "Tutorial";
            names[15] = "PlayerChest";
            names[16] = "SpeakingObject";
            names[19] = "PlayerBody";
            names[22] = "Workbench";
            names[23] = "Repair";
            names[25] = "ShipChest";
            return names;
        }

        public override string ToString()
        {
            return m_Mask.ToString();
        }
    }

    /// <summary>
    /// Base of the colliders. Holds what is set; the queries use its centre and size in the world.
    /// </summary>
    public class Collider : Component
    {
        private bool colliderEnabled = true;
        private bool trigger;

        public bool enabled
        {
            get { return colliderEnabled; }
            set { colliderEnabled = value; }
        }

        public bool isTrigger
        {
            get { return trigger; }
            set { trigger = value; }
        }

        /// <summary>The collider's centre in world space.</summary>
        internal virtual Vector3 WorldCenter
        {
            get { return transform.position; }
        }

        /// <summary>How far the collider reaches from its centre, in world units (kept simple).</summary>
        internal virtual float WorldExtent
        {
            get { return 0f; }
        }

        /// <summary>
        /// Where a ray (direction of length 1) first enters the collider within maxDistance. A ray
        /// that starts inside the collider does not hit it, as in the engine.
        /// </summary>
        internal virtual bool IntersectRay(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
        {
            return PhysicsMath.IntersectSphere(origin, direction, maxDistance, WorldCenter, WorldExtent, out distance, out normal);
        }

        internal static float MaxAbsScale(Vector3 scale)
        {
            return Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
        }
    }

    public class SphereCollider : Collider
    {
        private float sphereRadius = 0.5f;
        private Vector3 sphereCenter;

        public float radius
        {
            get { return sphereRadius; }
            set { sphereRadius = value; }
        }

        public Vector3 center
        {
            get { return sphereCenter; }
            set { sphereCenter = value; }
        }

        internal override Vector3 WorldCenter
        {
            get { return transform.TransformPoint(sphereCenter); }
        }

        internal override float WorldExtent
        {
            get { return Math.Abs(sphereRadius) * MaxAbsScale(transform.lossyScale); }
        }
    }

    public class BoxCollider : Collider
    {
        private Vector3 boxSize = new Vector3(1f, 1f, 1f);
        private Vector3 boxCenter;

        public Vector3 size
        {
            get { return boxSize; }
            set { boxSize = value; }
        }

        public Vector3 center
        {
            get { return boxCenter; }
            set { boxCenter = value; }
        }

        internal override Vector3 WorldCenter
        {
            get { return transform.TransformPoint(boxCenter); }
        }

        /// <summary>Half the box's largest side, scaled.</summary>
        internal override float WorldExtent
        {
            get
            {
                return MaxAbsScale(boxSize) * 0.5f * MaxAbsScale(transform.lossyScale);
            }
        }

        /// <summary>The ray is taken into the box's own space, where the box is axis-aligned.</summary>
        internal override bool IntersectRay(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            // The map into local space is affine, so a distance along the local ray is the same
            // parameter as along the world ray.
            Vector3 localOrigin = transform.InverseTransformPoint(origin);
            Vector3 localDirection = transform.InverseTransformPoint(origin + direction) - localOrigin;
            Vector3 half = new Vector3(Math.Abs(boxSize.x) * 0.5f, Math.Abs(boxSize.y) * 0.5f, Math.Abs(boxSize.z) * 0.5f);
            Vector3 min = boxCenter - half;
            Vector3 max = boxCenter + half;

            float enter = float.NegativeInfinity;
            float exit = float.PositiveInfinity;
            int enterAxis = -1;
            float enterSign = 0f;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = Axis(localOrigin, axis);
                float d = Axis(localDirection, axis);
                float lo = Axis(min, axis);
                float hi = Axis(max, axis);
                if (Math.Abs(d) < 1e-12f)
                {
                    if (o < lo || o > hi)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - o) / d;
                float t2 = (hi - o) / d;
                float sign = -1f;
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                    sign = 1f;
                }
                if (t1 > enter)
                {
                    enter = t1;
                    enterAxis = axis;
                    enterSign = sign;
                }
                exit = Math.Min(exit, t2);
                if (enter > exit)
                {
                    return false;
                }
            }
            // Starting inside the box (enter < 0) is not a hit, as in the engine.
            if (enterAxis < 0 || enter < 0f || enter > maxDistance)
            {
                return false;
            }
            distance = enter;
            Vector3 localNormal = new Vector3(enterAxis == 0 ? enterSign : 0f, enterAxis == 1 ? enterSign : 0f, enterAxis == 2 ? enterSign : 0f);
            normal = transform.TransformDirection(localNormal).normalized;
            return true;
        }

        private static float Axis(Vector3 v, int axis)
        {
            return axis == 0 ? v.x : (axis == 1 ? v.y : v.z);
        }
    }

    /// <summary>Treated as a sphere reaching the farther of its radius and half its height.</summary>
    public class CapsuleCollider : Collider
    {
        private float capsuleRadius = 0.5f;
        private float capsuleHeight = 2f;
        private int capsuleDirection = 1;
        private Vector3 capsuleCenter;

        public float radius
        {
            get { return capsuleRadius; }
            set { capsuleRadius = value; }
        }

        public float height
        {
            get { return capsuleHeight; }
            set { capsuleHeight = value; }
        }

        /// <summary>The axis of the capsule: 0 x, 1 y, 2 z.</summary>
        public int direction
        {
            get { return capsuleDirection; }
            set { capsuleDirection = value; }
        }

        public Vector3 center
        {
            get { return capsuleCenter; }
            set { capsuleCenter = value; }
        }

        internal override Vector3 WorldCenter
        {
            get { return transform.TransformPoint(capsuleCenter); }
        }

        internal override float WorldExtent
        {
            get { return Math.Max(Math.Abs(capsuleRadius), Math.Abs(capsuleHeight) * 0.5f) * MaxAbsScale(transform.lossyScale); }
        }
    }

    /// <summary>What a collision message receives.</summary>
    public class Collision
    {
        private readonly Collider otherCollider;

        public Collision()
        {
        }

        public Collision(Collider collider)
        {
            otherCollider = collider;
        }

        public Collider collider
        {
            get { return otherCollider; }
        }

        public GameObject gameObject
        {
            get { return otherCollider != null ? otherCollider.gameObject : null; }
        }

        public Transform transform
        {
            get { return otherCollider != null ? otherCollider.transform : null; }
        }
    }

    public struct Ray
    {
        private Vector3 rayOrigin;
        private Vector3 rayDirection;

        public Ray(Vector3 origin, Vector3 direction)
        {
            rayOrigin = origin;
            rayDirection = direction.normalized;
        }

        public Vector3 origin
        {
            get { return rayOrigin; }
            set { rayOrigin = value; }
        }

        public Vector3 direction
        {
            get { return rayDirection; }
            set { rayDirection = value.normalized; }
        }

        public Vector3 GetPoint(float distance)
        {
            return rayOrigin + rayDirection * distance;
        }
    }

    public struct RaycastHit
    {
        private Collider hitCollider;
        private Vector3 hitPoint;
        private Vector3 hitNormal;
        private float hitDistance;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            hitCollider = collider;
            hitPoint = point;
            hitNormal = normal;
            hitDistance = distance;
        }

        public Collider collider
        {
            get { return hitCollider; }
        }

        public Transform transform
        {
            get { return hitCollider != null ? hitCollider.transform : null; }
        }

        public Vector3 point
        {
            get { return hitPoint; }
            set { hitPoint = value; }
        }

        public Vector3 normal
        {
            get { return hitNormal; }
            set { hitNormal = value; }
        }

        public float distance
        {
            get { return hitDistance; }
            set { hitDistance = value; }
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        /// <summary>
        /// The enabled colliders on active objects whose layer is in the mask and whose reach
        /// (see the colliders' sizes) comes within radius of position.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider collider in ActiveColliders(layerMask))
            {
                if (Distance(position, collider.WorldCenter) <= radius + collider.WorldExtent)
                {
                    found.Add(collider);
                }
            }
            return found.ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
        {
            foreach (Collider collider in ActiveColliders(layerMask))
            {
                if (Distance(position, collider.WorldCenter) <= radius + collider.WorldExtent)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hitInfo;
            return Raycast(origin, direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        /// <summary>The nearest enabled collider on an active object in the mask that the ray enters.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            float length = direction.magnitude;
            if (length < 1e-12f || maxDistance < 0f)
            {
                return false;
            }
            Vector3 unit = direction * (1f / length);
            bool hit = false;
            float nearest = maxDistance;
            foreach (Collider collider in ActiveColliders(layerMask))
            {
                float distance;
                Vector3 normal;
                if (collider.IntersectRay(origin, unit, nearest, out distance, out normal) && (!hit || distance < nearest))
                {
                    hit = true;
                    nearest = distance;
                    hitInfo = new RaycastHit(collider, origin + unit * distance, normal, distance);
                }
            }
            return hit;
        }

        private static IEnumerable<Collider> ActiveColliders(int layerMask)
        {
            Collider[] colliders = Object.FindObjectsOfType<Collider>();
            if (colliders == null)
            {
                yield break;
            }
            foreach (Collider collider in colliders)
            {
                if (collider == null || !collider.enabled)
                {
                    continue;
                }
                GameObject owner = collider.gameObject;
                if (owner == null || !owner.activeInHierarchy)
                {
                    continue;
                }
                int layer = owner.layer;
                if (layer < 0 || layer > 31 || (layerMask & (1 << layer)) == 0)
                {
                    continue;
                }
                yield return collider;
            }
        }

        private static float Distance(Vector3 a, Vector3 b)
        {
            float dx = a.x - b.x;
            float dy = a.y - b.y;
            float dz = a.z - b.z;
            return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }
    }

    internal static class PhysicsMath
    {
        /// <summary>
        /// First entry of a ray (unit direction) into a sphere within maxDistance; a ray starting
        /// inside the sphere does not hit it.
        /// </summary>
        internal static bool IntersectSphere(Vector3 origin, Vector3 direction, float maxDistance, Vector3 center, float radius, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            if (radius <= 0f)
            {
                return false;
            }
            float ox = origin.x - center.x;
            float oy = origin.y - center.y;
            float oz = origin.z - center.z;
            float c = ox * ox + oy * oy + oz * oz - radius * radius;
            if (c < 0f)
            {
                return false;
            }
            float b = ox * direction.x + oy * direction.y + oz * direction.z;
            float discriminant = b * b - c;
            if (discriminant < 0f)
            {
                return false;
            }
            float t = -b - (float)Math.Sqrt(discriminant);
            if (t < 0f || t > maxDistance)
            {
                return false;
            }
            distance = t;
            Vector3 point = origin + direction * t;
            normal = (point - center) * (1f / radius);
            return true;
        }
    }
}
