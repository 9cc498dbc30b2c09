using UnityEngine;

/// <summary>
/// The cat won from a treasure; it sits on the world map and meows when tapped.
/// </summary>
public class Cat : MonoBehaviour
{
	public AudioSource meow;

	public void OnItemClicked(tk2dUIItem menuItem)
	{
		if (Settings.Instance() != null && Settings.Instance().SfxEnabled)
		{
			meow.Play();
		}
	}
}
