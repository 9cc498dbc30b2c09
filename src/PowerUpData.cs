/*
 * Serializable entry naming one power-up type for the manager to create.
 */
using UnityEngine;

[System.Serializable]
public class PowerUpData {
	public PowerUpType type;
}
