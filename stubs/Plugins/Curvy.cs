// Stand-in for Curvy, the spline plugin (CurvySpline, SplinePathMeshBuilder), written for this
// project. A spline has no control points here, so there is nothing to rebuild or to mesh.
using UnityEngine;

public class CurvySpline : MonoBehaviour
{
	// Rebuilds the spline's cached curve at once; with no control points it stays empty.
	public void RefreshImmediately()
	{
	}
}

public class SplinePathMeshBuilder : MonoBehaviour
{
}
