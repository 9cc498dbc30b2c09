/*
 * Holds float control points, copied from the given sequence or starting empty when none is
 * passed.
 */
#region Using Directives

using System.Collections.Generic;

using UnityEngine;

#endregion

namespace RENROREX.Primitives
{
    public class SplinePath
    {
        private List<float> controlPoints;

        public SplinePath(IEnumerable<float> coll = null)
        {
            controlPoints = coll != null ? new List<float>(coll) : new List<float>();
        }

        public float[] ControlPoints
        {
            get
            {
                // Builds a new array on each read, so changing the returned array leaves the path
                // untouched.
                return controlPoints.ToArray();
            }
        }
    }
}
