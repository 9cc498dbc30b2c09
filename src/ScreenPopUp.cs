/*
 * Generic text popup. SetText fills the description either from a localization id with arguments
 * or from raw text, and both paths go through ResolveTextSize with 28. Showing hides the button
 * bar when the previous state is Ingame and only disables it otherwise, and hiding reverses the
 * same choice.
 */
using UnityEngine;

public class ScreenPopUp : MenuBase 
{
	public TextMesh description;
	
	public TextMeshParameters descriptionParameters;
	
	public tk2dSlicedSprite box;
	
	public override void Awake()
	{
		ourState = UIController.MenuState.PopUp;
		
		// Cache the text mesh parameters for future localization translations
		this.descriptionParameters = new TextMeshParameters(description);
		
		base.Awake();
	}
	
	public void SetText(string textId, params object[] vars)
	{
		Localizer.ResolveDynamicToTextMesh(description, descriptionParameters, textId, vars);
		
        description.text = Utils.ResolveTextSize(description.text, 28);
	}
	
    public void SetText(string text)
	{
		description.text = Utils.ResolveTextSize(text, 28);
	}
	
	public override void Update()
	{
		base.Update();
	}
	
	public  override void ShowMenu()
	{
		base.ShowMenu();
	
		if(Controller.GetPreviousState() == UIController.MenuState.Ingame)
		{
			Buttons.Hide();
		}
		else
		{
			Buttons.Disable();
		}
	}
	
	public override void HideMenu()
	{
		base.HideMenu();
		
		if(Controller.GetPreviousState() == UIController.MenuState.Ingame)
		{
			Buttons.Show();
		}
		else
		{
			Buttons.Enable();
		}
	}
	public override bool OnItemRelease(tk2dUIItem menuItem)
	{
		return false;
	}
	
	public override bool OnItemDown(tk2dUIItem menuItem)
	{
		return false;
	}
	
	public override bool OnItemUp(tk2dUIItem menuItem)
	{
		return false;
	}
	
	/// <summary>
	/// Any item closes the popup, but the method returns false, so the click is not reported as
	/// handled.
	/// </summary>
	public override bool OnItemClicked(tk2dUIItem menuItem)
	{
		// Any touch counts now..
		Controller.ClosePopUp();
		return false;
	}
}
