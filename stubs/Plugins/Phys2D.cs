// Stand-in for Phys2D (ThinksquirrelSoftware.Phys2D), the 2D physics controllers, written for this
// project: the wind and buoyancy areas keep the bodies they are given. The stages' wind itself is
// the game's own Wind trigger.
using System.Collections.Generic;
using UnityEngine;

namespace ThinksquirrelSoftware.Phys2D
{
	public class WindController2D : MonoBehaviour
	{
		readonly List<Rigidbody2D> m_bodies = new List<Rigidbody2D>();

		public void AddRigidbody(Rigidbody2D body)
		{
			m_bodies.Add(body);
		}
	}

	public class BuoyancyController2D : MonoBehaviour
	{
		readonly List<Rigidbody2D> m_bodies = new List<Rigidbody2D>();

		public void AddRigidbody(Rigidbody2D body)
		{
			m_bodies.Add(body);
		}
	}
}
