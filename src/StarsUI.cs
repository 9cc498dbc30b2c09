using UnityEngine;
using RENROREX.Signals;

/// <summary>
/// The counter is hidden by placing it 5 units above its layout position, and shown by moving it
/// back.
/// </summary>
public class StarsUI : MonoBehaviour, IChainListener
{
	public NumberText textTotalStars;
	Vector3 originalPosition;
	Vector3 hidePosition;
	int moveMod = 100;
	void Start()
	{
		originalPosition = transform.localPosition; 
		hidePosition = originalPosition;
		hidePosition.y += 5;
		transform.localPosition = hidePosition;
	}

	void ShowStars()
	{
		int starCount = Statistics.Instance().GetStarCount();
		// Each time the count reaches 100, 1000 and so on, both positions shift 0.7 left to make
		// room for the extra digit, once for each threshold passed.
		while(starCount >= moveMod)
		{
			originalPosition.x -= 0.7f;
			hidePosition.x -= 0.7f;
			moveMod *= 10;
		}

		transform.localPosition = originalPosition;
		textTotalStars.SetValue(starCount);
	}

	void HideStars()
	{
		transform.localPosition = hidePosition;
	}
	
	public void Listen<T>(T message)
	{
		if (message is MenuVisible)
		{
			MenuVisible m = message as MenuVisible;
			if(m.State == UIController.MenuState.WorldMap || m.State == UIController.MenuState.Stats)
			{
				ShowStars();
			}
			else
			{
				HideStars();
			}
		}
	}
}
