/*
 * Runs the intro when shown. It hides the button bar and steps a small state machine from splash
 * to a full-screen movie to the start screen, where it tells the controller the intro is finished.
 */
using UnityEngine;

public class ScreenIntro : MenuBase
{

	public override void Awake()
	{
		ourState = UIController.MenuState.Intro;
		
		base.Awake();
	}
	
	public override void Update()
	{
		base.Update();	
	}
	
	public override void ShowMenu()
	{
		base.ShowMenu();
		
		Buttons.Hide();
		
		SetState(IntroState.Splash);
	}
	
	public override void HideMenu()
	{
		base.HideMenu();
	}
	
	private enum IntroState
	{
		Splash,
		Movie,
		Startscreen
	}
	
	private IntroState state;
	/// <summary>
	/// Each state sets the next one at once, so a single ShowMenu call walks through all three
	/// states.
	/// </summary>
	private void SetState(IntroState state)
	{
		this.state = state;
		
		switch(this.state)
		{
			case IntroState.Splash:
				SetState(IntroState.Movie);
				break;
			
			case IntroState.Movie:
				Handheld.PlayFullScreenMovie("retry_intro.mp4", Color.white, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFit);
				SetState(IntroState.Startscreen);
			
				break;
			
			case IntroState.Startscreen:
				Utils.DebugLog("Finishing intro");
				Controller.FinishIntro();
				break;
		}
	}
}
