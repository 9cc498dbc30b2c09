/*
 * Coin magnet power-up. Applying it switches the magnet on, at the current Level, for every
 * Collectables object in the scene and shows a particle effect parented to cPlane. Reset switches
 * both off again. A ConsumePowerUp message above level 1 restyles the effect.
 */
using UnityEngine;

public class CoinPowerUp : PowerUp {
	GameObject effect;
		
	public CoinPowerUp() {
		// The field starts out null in a fresh instance, so each new CoinPowerUp loads and creates
		// its own effect object.
		if(effect==null) {
			effect = Object.Instantiate(Resources.Load("CoinMagnetEffect")) as GameObject;
		}
		
		effect.transform.parent = cPlane.transform;
		effect.transform.localPosition = Vector3.zero;
		effect.SetActive(false);
	}
		
	public override void Reset() {
		//Turn off the coin magnet on all collectables
		Collectables[] collectables = Object.FindObjectsOfType(typeof(Collectables)) as Collectables[];
		foreach (Collectables collectable in collectables)
			collectable.CoinMagnetActivate(false);
		
		effect.SetActive(false);
	}
	
	/* once every game engine iteration */
	public override void ApplyFixedUpdate(FlyController controller) {
	}
	
	/* once every frame */
	public override void ApplyUpdate() {
	}
	
	public override bool ApplyEffect() {
		Collectables[] collectables = Object.FindObjectsOfType(typeof(Collectables)) as Collectables[];
		foreach (Collectables collectable in collectables)
		{
			collectable.CoinMagnetActivate(Level);
		}
		
		effect.SetActive(true);
		return true;
    }
	
    /* called when consumed */
	public override void ApplyVisual() {}
	
	public override void Listen<T>(T message) {
		if(message is ConsumePowerUp) {
			// Levels above 1 get scale 0.75, an emission rate of 40 with at most 80 particles, and
			// an opaque white material. Level 1 keeps the prefab's settings.
			if(Level > 1 && effect.particleSystem != null)
			{
				effect.transform.localScale = new Vector3(0.75f,0.75f,0.75f);
				effect.particleSystem.emissionRate = 40;
				effect.particleSystem.maxParticles = 80;
				effect.renderer.material.color = new Color(1F,1F,1F,1F);
			}
		}
	}
}
