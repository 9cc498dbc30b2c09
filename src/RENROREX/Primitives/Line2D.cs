/*
 * Holds an unbounded line through A and B, with factory helpers and an implicit conversion from a
 * polygon edge.
 */
#region Using Directives

using UnityEngine;

#endregion

namespace RENROREX.Primitives
{
    public struct Line2D
    {
        public Vector2 A;
        public Vector2 B;

        public Line2D(Vector2 a, Vector2 b)
        {
            A = a;
            B = b;
        }

        public bool IsPointLeft(Vector2 p)
        {
            // Cross product of AB with AP: A=(0,0), B=(1,0), p=(0,-1) gives 1*(-1) - 0*0 = -1, so
            // true, while any point on the line gives 0 and so false.
            var cross = (B.x - A.x) * (p.y - A.y) - (B.y - A.y) * (p.x - A.x);
            return cross < 0;
        }

        public static Line2D FromPoints(Vector2 a, Vector2 b)
        {
            return new Line2D(a, b);
        }

        public static Line2D FromPoints(float x1, float y1, float x2, float y2)
        {
            return new Line2D(new Vector2(x1, y1), new Vector2(x2, y2));
        }

        public static implicit operator Line2D(PolygonEdge2D l)
        {
            return new Line2D(l.A, l.B);
        }
    }
}
