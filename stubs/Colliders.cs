// Stand-in for the Unity engine: colliders, CharacterController and Rigidbody, with bounds and no collision response (not Unity's code; only what the scripts call).
namespace UnityEngine
{
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        internal virtual Bounds LocalBox => new Bounds(Vector3.zero, Vector3.one);

        // The world axis-aligned box around the eight corners of the local box.
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBox;
                Bounds world = new Bounds(transform.TransformPoint(local.min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    Vector3 corner = local.min;
                    for (int axis = 0; axis < 3; axis++)
                    {
                        if ((i & (1 << axis)) != 0) corner[axis] = local.max[axis];
                    }
                    world.Encapsulate(transform.TransformPoint(corner));
                }
                return world;
            }
        }

        internal static Bounds Capsule(Vector3 center, float radius, float height, int direction)
        {
            Vector3 size = Vector3.one * (radius * 2f);
            size[direction] = Mathf.Max(height, radius * 2f);
            return new Bounds(center, size);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds LocalBox => new Bounds(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Bounds LocalBox => new Bounds(center, Vector3.one * (radius * 2f));
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        internal override Bounds LocalBox => Capsule(center, radius, height, direction);
    }

    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        internal override Bounds LocalBox => Capsule(center, radius, height, 1);

        /// <summary>
        /// Always reports CollisionFlags.None, unlike Unity, which sets Sides, Above or Below from
        /// the contacts made during the move, so ground checks on the flags never pass here.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            if (enabled && gameObject.activeInHierarchy) transform.position += motion;
            return CollisionFlags.None;
        }
    }

    /// <summary>
    /// Has no mass, velocity or simulation here, unlike Unity's Rigidbody, which physics moves.
    /// </summary>
    public class Rigidbody : Component
    {
    }
}
