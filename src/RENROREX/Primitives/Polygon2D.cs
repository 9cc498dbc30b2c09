/*
 * Stores a polygon as an ordered ring of vertices, builds its edge list on first use and tests
 * whether a point lies inside by counting crossings.
 */
#region Using Directives

using System.Linq;
using System.Collections.Generic;

using UnityEngine;

#endregion

namespace RENROREX.Primitives
{
    public struct Polygon2D
    {
        /// <summary>
        /// Cache filled by the first read of Edges; a copy of the struct made before that read
        /// carries its own null cache.
        /// </summary>
        private PolygonEdge2D[] edges;

        public Vector2[] Vertices { get; private set; }

        public PolygonEdge2D[] Edges
        {
            get
            {
                if (edges == null)
                {
                    var edgeV = new List<PolygonEdge2D>();
                    for (int i = 0; i < Vertices.Length; i++)
                    {
                        // The modulo wraps the last vertex back to the first, so n vertices give n
                        // edges, the closing edge included.
                        edgeV.Add(new PolygonEdge2D(Vertices[i], Vertices[(i + 1) % Vertices.Length]));
                    }
                    edges = edgeV.ToArray();
                }
                return edges;
            }
        }

        public Polygon2D(IEnumerable<Vector2> vertices)
            : this()
        {
            Vertices = vertices.ToArray();
        }

        public bool IsPointInside(Vector2 point)
        {
            bool result = false;
            // Even-odd rule: j trails i, so the last-to-first edge is checked too, and each edge
            // crossed by a ray from point toward +x flips the result.
            for (int i = 0, j = Vertices.Length - 1; i < Vertices.Length; j = i++)
            {
                // The straddle test runs first, so the division below only happens when the two y
                // values differ.
                if (((Vertices[i].y > point.y) != (Vertices[j].y > point.y)) &&
                    (point.x < (Vertices[j].x - Vertices[i].x) * (point.y - Vertices[i].y) / (Vertices[j].y - Vertices[i].y) + Vertices[i].x))
                    result = !result;
            }
            return result;
        }
    }
}
