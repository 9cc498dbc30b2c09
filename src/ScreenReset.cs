/*
 * Registers the reset screen with UIController under its Reset state.
 */
using UnityEngine;

public class ScreenReset : MenuBase
{
	public override void Awake()
	{
		ourState = UIController.MenuState.Reset;
		
		base.Awake();
	}
}
