/*
 * Language picker popup. The first time it is shown, it clones a template button for each locale
 * flag, lays the clones out in columns and marks the current locale with frame 2. Later shows
 * reuse those buttons and only refresh which one is marked. Clicking a button whose name matches a
 * locale sets that locale, and any click closes the popup.
 */
using UnityEngine;

public class ScreenPopUpLanguage : MenuBase 
{
	public GameObject langButton;
	
	/// <summary>
	/// Created on the first ShowMenu, one per locale. Each is named after its locale key so clicks
	/// can be matched by name.
	/// </summary>
	private GameObject[] buttons;
	
	public override void Awake()
	{
		ourState = UIController.MenuState.PopUpLanguage;	
		
		base.Awake();
	}
	
	public void SetText(string text)
	{
	}
	
	public override void Update()
	{
		base.Update();
	}
	
	public  override void ShowMenu()
	{
		base.ShowMenu();
	
		// Find all available locales.
		
		float rowSpacing = 2.0f;
		float columnSpacing = 9.2f;
	
		if (buttons == null)
		{
			buttons = new GameObject[Localizer.Instance.localeFlags.Count];
			
			int i = 0;
			
			foreach (string locale in Localizer.Instance.localeFlags.Keys)
			{
				GameObject button = Instantiate(langButton) as GameObject;
				
				button.name = locale;
				
				button.transform.parent = langButton.transform.parent;
				
				// Six per column: i from 0 to 5 goes to x -3.6, and i of 6 or more goes to x 5.6.
				// y is 4.5 minus 2.0 per row, so i of 7 lands at (5.6, 2.5).
				button.transform.localPosition = new Vector3(-3.6f + columnSpacing * (i < 6 ? 0 : 1), 4.5f - (i % 6) * rowSpacing, 0);
				button.transform.GetComponentInChildren<SpriteRenderer>().sprite = Localizer.Instance.localeFlags[locale];
				
				if (Localizer.Instance.CurrentLocale == locale && button.transform.GetComponentInChildren<tk2dSpriteAnimator>() != null)
				{
					button.transform.GetComponentInChildren<tk2dSpriteAnimator>().SetFrame(2);
				}
				
				buttons[i] = button;
				i++;
			}
		}
		else
		{
			for (int i = 0; i < buttons.Length; i++)
			{
				if (Localizer.Instance.CurrentLocale == buttons[i].name)
				{
					buttons[i].transform.GetComponentInChildren<tk2dSpriteAnimator>().SetFrame(2);
				}
				else
				{
					buttons[i].transform.GetComponentInChildren<tk2dSpriteAnimator>().SetFrame(0);
				}
			}
		}
		
		// The template stays hidden, while the clones live as separate objects under the same
		// parent.
		langButton.SetActive(false);
		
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
	
	public override bool OnItemClicked(tk2dUIItem menuItem)
	{
		
		for (int i = 0; i < buttons.Length; i++)
		{
			if (menuItem.name == buttons[i].name)
			{
				Localizer.Instance.SetLocale(menuItem.name);				
			}
		}		
		
		Controller.ClosePopUp();
		
		return true;
	}
}
