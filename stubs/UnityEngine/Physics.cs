// Stands in for the Unity engine's 2D physics queries. The game casts rays along z, which in 2D is a
// point: a ray hits each enabled BoxCollider2D on an active object whose box (its size through its
// transform's position, z rotation and scale) holds the ray's origin. Nearest box centre first.
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
    /// <summary>
    /// 2D raycasts over the box colliders.
    /// </summary>
    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
        {
            var hits = RaycastAll(origin, direction, distance);
            return hits.Length > 0 ? hits[0] : default(RaycastHit2D);
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
        {
            var hits = new List<BoxCollider2D>();
            foreach (var c in Engine.components)
            {
                if (c is BoxCollider2D box && !c.destroyed && box.enabled && c.gameObject.activeInHierarchy && box.Holds(origin))
                {
                    hits.Add(box);
                }
            }
            return hits.OrderBy(box => ((Vector2)box.transform.position - origin).sqrMagnitude)
                .Select(box => new RaycastHit2D(box, origin)).ToArray();
        }
    }

    /// <summary>
    /// Base of the 2D colliders.
    /// </summary>
    public abstract class Collider2D : Behaviour { }

    /// <summary>
    /// A box of the given size around its transform's position.
    /// </summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal bool Holds(Vector2 point)
        {
            var scale = transform.lossyScale;
            if (scale.x == 0f || scale.y == 0f)
            {
                return false;
            }
            var local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return Mathf.Abs(local.x) <= size.x / 2f && Mathf.Abs(local.y) <= size.y / 2f;
        }
    }

    /// <summary>
    /// What a 2D raycast hit; a default one has no collider.
    /// </summary>
    public struct RaycastHit2D
    {
        internal RaycastHit2D(Collider2D collider, Vector2 point)
        {
            this.collider = collider;
            this.point = point;
        }

        public Collider2D collider { get; }
        public Vector2 point { get; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    /// <summary>
    /// A ray from an origin along a direction.
    /// </summary>
    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }

        public Vector3 origin { get; }
        public Vector3 direction { get; }
    }
}
