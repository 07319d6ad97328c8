// Stand-in for the Unity engine: 2D colliders (trigger overlap only, no physics solver).
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        // World shape: centre from position, rotation and scale; extents from the lossy scale (axis-aligned).
        internal Vector2 Center => transform.TransformPoint(offset);
        internal Vector2 Scale => new Vector2(Mathf.Abs(transform.lossyScale.x), Mathf.Abs(transform.lossyScale.y));

        internal bool Overlaps(Collider2D other)
        {
            if (this is CircleCollider2D a && other is CircleCollider2D b)
            {
                float r = a.WorldRadius + b.WorldRadius;
                return (a.Center - b.Center).sqrMagnitude < r * r;
            }
            if (this is BoxCollider2D p && other is BoxCollider2D q)
            {
                // Boxes stay axis-aligned here whatever their rotation; Unity's BoxCollider2D
                // turns with the transform.
                Vector2 d = p.Center - q.Center, h = p.Half + q.Half;
                return Mathf.Abs(d.x) < h.x && Mathf.Abs(d.y) < h.y;
            }
            var box = this as BoxCollider2D ?? other as BoxCollider2D;
            var circle = this as CircleCollider2D ?? other as CircleCollider2D;
            if (box == null || circle == null) return false;
            Vector2 c = circle.Center, bc = box.Center, bh = box.Half;
            var closest = new Vector2(Mathf.Clamp(c.x, bc.x - bh.x, bc.x + bh.x), Mathf.Clamp(c.y, bc.y - bh.y, bc.y + bh.y));
            return (c - closest).sqrMagnitude < circle.WorldRadius * circle.WorldRadius;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal Vector2 Half => new Vector2(size.x * Scale.x / 2, size.y * Scale.y / 2);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal float WorldRadius => radius * Mathf.Max(Scale.x, Scale.y);
    }
}
