/*
 * Main menu button panel. Four tk2d UI items are registered under lowercase keys, and clicking one
 * pushes the matching UIController menu state. Input handlers accept an item only while the panel
 * is active and the item's name starts with "button" and, with that removed and lowercased,
 * matches a key. Enable and Disable set each button's sprite frame and collider together, while
 * Show and HideButton toggle sprite renderers. Awake hides the panel, so Show must run before any
 * input is accepted.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuButtons : MonoBehaviour {
	public tk2dUIItem buttonLoad;
	public tk2dUIItem buttonSettings;
	public tk2dUIItem buttonStats;
	public tk2dUIItem buttonShop;
	
	Dictionary<string, tk2dUIItem> buttons;
	
	/// <summary>
	/// The values double as sprite frame indices: Disable shows frame 2 (Selected) and Enable shows
	/// frame 0 (Inactive).
	/// </summary>
	public enum ButtonState {
		Inactive=0,
		Active,
		Selected,
	};
	
	public UIController Controller { get; set; }
	
	void Awake() {
		this.buttons = new Dictionary<string, tk2dUIItem>();
		this.buttons.Add("load", buttonLoad);
		this.buttons.Add("settings", buttonSettings);
		this.buttons.Add("stats", buttonStats);
		// The shop button is keyed as store, so its GameObject name must reduce to store, such as
		// buttonStore, for isValidButton to accept it.
		this.buttons.Add("store", buttonShop);
		
		/* initialization */
		this.gameObject.SetActive(false);
	}
	
	static Dictionary<string, int> fl;
	
	// Update is called once per frame
	void Update () {
	}
	
	string getButtonName(tk2dUIItem menuItem) {
		// Replace removes every occurrence of "button", not only the prefix; for example,
		// "buttonSettings" becomes "settings".
		return menuItem.name.Replace("button", string.Empty).ToLower();
	}
	
	bool isValidButton(tk2dUIItem menuItem) {
		if (!menuItem.name.StartsWith("button")) return false;
		return buttons.ContainsKey(getButtonName(menuItem));
	}

/******************************************************************************/
	public void Show() {
		this.gameObject.SetActive(true);
		
		foreach(KeyValuePair<string, tk2dUIItem> button in buttons) {
			tk2dSpriteAnimator anim = button.Value.GetComponentInChildren<tk2dSpriteAnimator>();
			anim.renderer.enabled = true;
		}
	}
	
	public void Hide() {
		this.gameObject.SetActive(false);
	}
	
	public void Disable() {
		foreach(KeyValuePair<string, tk2dUIItem> button in buttons) {
			tk2dSpriteAnimator anim = button.Value.GetComponentInChildren<tk2dSpriteAnimator>();
			if (anim != null) {
				anim.SetFrame((int)ButtonState.Selected);
			}
			button.Value.collider.enabled = false;
		}
	}
	
	public void Enable() {
		foreach(KeyValuePair<string, tk2dUIItem> button in buttons) {
			tk2dSpriteAnimator anim = button.Value.GetComponentInChildren<tk2dSpriteAnimator>();
			if (anim != null) {
				anim.SetFrame((int)ButtonState.Inactive);
			}
			button.Value.collider.enabled = true;
		}
	}
	
	public void SetButtonSelected(string name, bool value) {
	}
	
	public void HideButton(string name) {
		foreach(KeyValuePair<string, tk2dUIItem> button in buttons) {
			tk2dSpriteAnimator anim = button.Value.GetComponentInChildren<tk2dSpriteAnimator>();
			// Only the button whose key equals name is hidden, and every other button is made
			// visible again.
			anim.renderer.enabled = !(button.Key == name);
		}
	}
	/**************************************************************************/
	public virtual bool OnItemClicked(tk2dUIItem menuItem) {
		// Returns true for any registered button, including one with no case below. Returns false
		// when the panel is inactive or the item is not one of its buttons.
		if (!this.gameObject.activeSelf) return false;
		
		if (isValidButton(menuItem)) {
			switch(getButtonName(menuItem)) {
			case "load":
				Controller.PushState(UIController.MenuState.WorldMap);
				break;

			case "settings":
				Controller.PushState(UIController.MenuState.Settings);
				break;
			
			case "stats":
				Controller.PushState(UIController.MenuState.Stats);
				break;

			case "store":
				Controller.PushState(UIController.MenuState.Shop);
				break;
			};
			
			return true;
		}

		return false;
	}
	
	public virtual bool OnItemDown(tk2dUIItem menuItem) {
		if (!this.gameObject.activeSelf) return false;
		
		if (isValidButton(menuItem)) {
			return true;
		}
		
		return false;
	}

	public virtual bool OnItemUp(tk2dUIItem menuItem) {
		if (!this.gameObject.activeSelf) return false;
		
		if (isValidButton(menuItem)) {
			return true;
		}
		
		return false;
	}
	
	public virtual bool OnItemRelease(tk2dUIItem menuItem) {
		if (!this.gameObject.activeSelf) return false;
		
		if (isValidButton(menuItem)) {
			return true;
		}
		
		return false;
	}
}
