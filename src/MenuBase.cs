using UnityEngine;

/// <summary>
/// Base of every screen. Each screen sets ourState before base.Awake, which registers it with the
/// UIController; the controller then shows it (its object and camera active) and hides it.
/// </summary>
public class MenuBase : MonoBehaviour
{
	/// <summary>
	/// The object of the camera that draws this screen.
	/// </summary>
	public GameObject Camera;

	protected UIController.MenuState ourState;

	public UIController Controller { get; set; }

	public MenuButtons Buttons { get; set; }

	/// <summary>
	/// True while this screen is the controller's current state, pushed or switched to.
	/// </summary>
	public bool IsOnTop
	{
		get { return Controller != null && Controller.CurrentState == ourState; }
	}

	public virtual void Awake()
	{
		UIController.Instance.AddMenu(ourState, this);
	}

	public virtual void Update()
	{
	}

	public virtual void ShowMenu()
	{
		gameObject.SetActive(true);
		Camera.SetActive(true);
	}

	public virtual void HideMenu()
	{
		Disable();
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Another screen was pushed over this one, which stays visible below it.
	/// </summary>
	public virtual void PushedToBackground()
	{
	}

	/// <summary>
	/// Turns the screen's camera off. The screen stays active, as a screen that is only registered
	/// (its Awake and Start still look up its children) and the world map while hidden do.
	/// </summary>
	public void Disable()
	{
		Camera.SetActive(false);
	}

	public virtual bool OnItemClicked(tk2dUIItem menuItem)
	{
		return false;
	}

	public virtual bool OnItemDown(tk2dUIItem menuItem)
	{
		return false;
	}

	public virtual bool OnItemUp(tk2dUIItem menuItem)
	{
		return false;
	}

	public virtual bool OnItemRelease(tk2dUIItem menuItem)
	{
		return false;
	}
}
