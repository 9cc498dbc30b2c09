/*
 * Starts hidden, and on each MenuVisible shows pauseButton only while timeScale is 0.
 */
using UnityEngine;
using RENROREX.Signals;

public class PauseButton : MonoBehaviour, IChainListener  {
	public GameObject pauseButton;
	
	void Start () {
		pauseButton.SetActive(false);
	}
		
	public void Listen<T>(T message) {
		if(message is MenuVisible)
		{
			if(Time.timeScale == 0)
			{
				pauseButton.SetActive(true);
			}
			else
			{
				pauseButton.SetActive(false);
			}
		}
	}
}
