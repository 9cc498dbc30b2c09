/*
 * Scrolls credits by feeding a position to the material's _Position shader value, advanced by
 * CreditsSpeed times the GuiTimer delta.
 */
using UnityEngine;

public class Credits : MonoBehaviour
{
	public float CreditsPosition;
	public float CreditsSpeed;
	
	private RENROREX.GuiTimer timer;
	
	private void Awake()
	{
		timer = new RENROREX.GuiTimer();
		CreditsPosition = 0.94f;
	}

	// Update is called once per frame
	private void Update ()
	{
		CreditsPosition += CreditsSpeed * timer.Delta;
		if(CreditsPosition < 0)
		{
			// Below 0 it becomes 1 minus itself: -0.02 becomes 1.02.
			CreditsPosition = 1 - CreditsPosition;
		}
		gameObject.renderer.material.SetFloat("_Position", CreditsPosition);
	}
	
	public void Reset()
	{
		CreditsPosition = 0.94f;
		timer.Reset();
	}
}
