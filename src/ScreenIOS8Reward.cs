/*
 * Plays a randomly chosen full-screen video from the Android list and reacts when the app resumes
 * after playback. ShowMenu stores the expected end time in closeTimer and stops the music.
 * OnApplicationPause acts on resume while this screen is current: it pops the screen, restarts the
 * music and dispatches RewardVideoEnded. The closed flag makes this happen only once per showing.
 */
using System.Collections.Generic;
using UnityEngine;
using RENROREX.Signals;
using RENROREX;

public class ScreenIOS8Reward : MenuBase
{
	BubbleSignal _signal;
    
	public List<VideoAdd> VideoAdds;
	public List<VideoAdd> VideoAddsAndroid;

	VideoAdd currentVideo;

	float closeTimer;
	bool closed;

	[System.Serializable]
	public class VideoAdd
	{
		public string fileName;
		public int timeInSeconds;
		public string clickURL;
	}

	void OnApplicationPause(bool paused)
	{
		if (!paused && currentVideo != null && !closed)
		{
		    if(Controller.CurrentState == UIController.MenuState.IOS8Reward)
            {
                closed = true;
                Controller.PopState();
	            BackgroundMusic.Instance.Play();
                
			    // Resuming more than one second before the expected end opens clickURL before the
			    // reward signal; for example, a 30-second video started at time 100 and resumed at
			    // time 110 gives 129 > 110.
			    if (closeTimer - 1f > Time.realtimeSinceStartup)
			    {
				    Utils.DebugLog("closeTimer less than expected");
				    Application.OpenURL(currentVideo.clickURL);
					_signal.Dispatch<RewardVideoEnded>(new RewardVideoEnded());
			    }
			    else
			    {
				    Utils.DebugLog("closeTimer more than expected, give result");
				    _signal.Dispatch<RewardVideoEnded>(new RewardVideoEnded());
			    }
            }
		}
	}

	public override void Awake ()
	{
		ourState = UIController.MenuState.IOS8Reward;
		_signal = new BubbleSignal(transform);

		base.Awake ();
	}

	public override void ShowMenu ()
	{
		closed = false;
		
		base.ShowMenu();
		
		Buttons.Hide();
		
		
		var videoToPlay = VideoAddsAndroid;

		// The int Random.Range excludes its maximum, and the check below resets any out-of-range
		// result to 0.
		int index = Random.Range(0, videoToPlay.Count);
		if (index < 0 || index >= videoToPlay.Count)
		{
			index = 0;
		}
		currentVideo = videoToPlay[index];
		if (currentVideo != null)
		{
			closeTimer = Time.realtimeSinceStartup + currentVideo.timeInSeconds;

			BackgroundMusic.Instance.Stop();
			Handheld.PlayFullScreenMovie (currentVideo.fileName, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
		}
	}

	public override void HideMenu()
	{
		base.HideMenu();
	}
	
	public override bool OnItemClicked(tk2dUIItem menuItem)
	{
		return false;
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
}
