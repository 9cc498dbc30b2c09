#region Using Directives


using UnityEngine;

#endregion

namespace RENROREX.Algorithm2D
{
    using Primitives;

    public static class LineLineIntersection
    {
        public static bool Intersect(Vector2 origin, Vector2 dir, PolygonEdge2D edge, out Vector2 intersectPoint)
        {
            // The segment form reads its first segment as a ray from origin, so one step along dir
            // gives the direction.
            return Intersect(origin, origin + dir, edge.A, edge.B, out intersectPoint);
        }

        public static bool Intersect(Vector2 origin, Vector2 dir, Line2D line, out Vector2 intersectPoint)
        {
            return Intersect(origin, origin + dir, line.A, line.B, out intersectPoint);
        }

        /// <summary>
        /// Tests segment p1-p2 as a ray from p1 (s &gt;= 0) against segment p3-p4 (0 &lt;= r &lt;=
        /// 1).
        /// </summary>
        public static bool Intersect(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, out Vector2 intersectPoint)
        {
            intersectPoint = Vector2.zero;

            float x1 = p1.x;
            float y1 = p1.y;
            float dx1 = p2.x - p1.x;
            float dy1 = p2.y - p1.y;

            float x2 = p3.x;
            float y2 = p3.y;
            float dx2 = p4.x - p3.x;
            float dy2 = p4.y - p3.y;

            float c1 = Mathf.Sqrt(dx1*dx1 + dy1*dy1);
            float c2 = Mathf.Sqrt(dx2*dx2 + dy2*dy2);

            // Lines with the same or the opposite unit direction are parallel and have no single
            // crossing point.
            if ((dx1/c1 == dx2/c2 && dy1/c1 == dy2/c2) || (dx1/c1 == -dx2/c2 && dy1/c1 == -dy2/c2))
            {
                return false;
            }

            // r is the position along p3-p4; for p3=(0,-1), p4=(0,1) and a ray from (-1,0) along
            // +X, r = 0.5.
            float r = (dx1*(y2 - y1) + dy1*(x1 - x2)) / (dx2*dy1 - dy2*dx1);
            // s is the position along the first line measured in multiples of its direction, taken
            // on its longer axis so that a vertical line does not divide by zero.
            float s = Mathf.Abs(dx1) > Mathf.Abs(dy1) ? (x2 + dx2*r - x1) / dx1 : (y2 + dy2*r - y1) / dy1;

            if (s < 0 || r < 0 || r > 1)
            {
                return false;
            }

            intersectPoint.x = x1 + dx1*s;
            intersectPoint.y = y1 + dy1*s;

            return true;
        }
    }
}
