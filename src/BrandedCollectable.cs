using UnityEngine;

/// <summary>
/// The sponsor's coin that replaces a plain coin on a branded stage. Collectables hides it when it
/// is collected; it sounds the pick-up itself, as plain coins do in Collectables.
/// </summary>
public class BrandedCollectable : MonoBehaviour
{
	public void Collect()
	{
		if (Settings.Instance() != null && Settings.Instance().SfxEnabled)
		{
			audio.Play();
		}
	}
}
