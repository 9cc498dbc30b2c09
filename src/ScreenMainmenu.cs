/*
 * Registers the main menu state and otherwise defers to MenuBase; Update does nothing, not even
 * the base update.
 */
using UnityEngine;

public class ScreenMainmenu : MenuBase
{
	
	public override void Awake()
	{
		ourState = UIController.MenuState.Mainmenu;
		
		base.Awake();
	}
	
	public override void Update()
	{
		
	}
	
	public override void ShowMenu()
	{
		base.ShowMenu();
		
		
	}
	
	public override void HideMenu()
	{
		base.HideMenu();
		
		
	}
	
	
}
