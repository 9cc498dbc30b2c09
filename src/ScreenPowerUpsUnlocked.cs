/*
 * Shows a notice that power-ups are unlocked, with localized description text and a sound, and
 * sends the player to the power-ups screen from its only active button. Awake builds the
 * TextMeshParameters that ShowMenu needs to resolve the text.
 */
using UnityEngine;
using RENROREX.Signals;

public class ScreenPowerUpsUnlocked : MenuBase
{
    public TextMesh description;
    public TextMeshParameters descriptionParams;

	public override void Awake()
	{
        this.descriptionParams = new TextMeshParameters(this.description);

	    ourState = UIController.MenuState.PowerUpsUnlocked;
		base.Awake();
	}

	public override void ShowMenu()
	{
		base.ShowMenu();
		Buttons.Hide();
        Localizer.ResolveDynamicToTextMesh(this.description, this.descriptionParams, "STR_SRC62", new object[0]);
        // Runs the resolved text through Utils.ResolveTextSize with 30 after localization, so it
        // acts on the final string.
        this.description.text = Utils.ResolveTextSize(this.description.text, 30);
        
        if (Settings.Instance() != null && Settings.Instance().SfxEnabled)
        {
            audio.Play();
        }
	}
	
	public override void HideMenu()
	{
		base.HideMenu();
        Buttons.Show();
	}
	
	/// <summary>
	/// Release, down and up events are all left unhandled, so only clicks act here.
	/// </summary>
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
        switch (menuItem.name)
        {
            case "buttonMods":
                // Pops this notice before pushing PowerUps, so PowerUps replaces it instead of
                // stacking above it.
                Controller.PopState();
                Controller.PushState(UIController.MenuState.PowerUps, false);
                return true;
        }
        return false;
    }
}
