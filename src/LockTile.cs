using UnityEngine;

/// <summary>
/// A locked tile in a stage; a plane crashing into it is told why it cannot pass.
/// </summary>
public class LockTile : MonoBehaviour
{
	public void ShowPopUp()
	{
		UIController.Instance.ShowPopUp("STR_SRC6");
	}
}
