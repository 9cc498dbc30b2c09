/*
 * A directed polygon side from A to B that converts to and from Line2D and has the same
 * side-of-line test.
 */
#region Using Directives

using UnityEngine;

#endregion

namespace RENROREX.Primitives
{
    public struct PolygonEdge2D
    {
        public Vector2 A;
        public Vector2 B;

        public PolygonEdge2D(Vector2 a, Vector2 b)
        {
            A = a;
            B = b;
        }

        public bool IsPointLeft(Vector2 p)
        {
            var cross = (B.x - A.x) * (p.y - A.y) - (B.y - A.y) * (p.x - A.x);
            // Gives true only for a negative cross product, so a point lying on the edge gives
            // false.
            return cross < 0;
        }

        public static implicit operator PolygonEdge2D(Line2D l)
        {
            return new PolygonEdge2D(l.A, l.B);
        }
    }
}
