// Stand-in for Vectrosity (Vectrosity.VectorLine, VectorPoints), the line drawing plugin, written
// for this project. Nothing is drawn: a line keeps its name, points, material and width, and its
// object (vectorObject, with a MeshRenderer of the line's material) is made with the line.
using UnityEngine;

namespace Vectrosity
{
	public class VectorLine
	{
		public GameObject vectorObject;
		public int layer;
		public float textureScale;
		internal readonly Vector3[] m_points;
		internal readonly float m_width;

		// The camera that lines drawn in 3D space are seen by.
		internal static Camera camera3D { get; private set; }

		protected VectorLine(string name, Vector3[] points, Material material, float width)
		{
			m_points = points;
			m_width = width;
			vectorObject = new GameObject(name);
			vectorObject.AddComponent<MeshRenderer>().material = material;
		}

		public static void SetCamera3D(Camera camera)
		{
			camera3D = camera;
		}

		// Draws the points in world space: the line's object takes the line's layer.
		public void Draw3D()
		{
			vectorObject.layer = layer;
		}
	}

	// A line drawn as separate points.
	public class VectorPoints : VectorLine
	{
		public VectorPoints(string name, Vector3[] points, Material material, float width) : base(name, points, material, width)
		{
		}
	}
}
