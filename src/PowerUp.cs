/*
 * Base for power-ups. At construction it finds the plane object named Cplane and its flight
 * controller, and it tracks an enabled flag and an upgrade level that starts at 0.
 */
using UnityEngine;

public abstract class PowerUp {
	

	protected UnityEngine.GameObject cPlane;
	
	protected PowerUp() {
		cPlane = GameObject.Find("Cplane");
		Controller = cPlane.GetComponent<FlyController>();
		Level = 0;
	}

	public int Level { get; set; }

	protected FlyController Controller { get; set; }

	public bool Enabled { get; set; }


	public void Upgrade() {
		Level++;

	}

	public abstract void Reset();
	public abstract void ApplyFixedUpdate(FlyController controller);
	public abstract bool ApplyEffect();
	public abstract void ApplyUpdate();
	public abstract void ApplyVisual();
	public abstract void Listen<T>(T message);
}
