/*
 * Configures the rating prompt in Start, then forwards each user choice as a signal and reports
 * the launch. After a resume it reports foreground entry.
 */
using UnityEngine;
using RENROREX.Signals;
 
public class Apprater : MonoBehaviour
{
	BubbleSignal signal;
 
	void Start()
	{
		signal = new BubbleSignal(transform);
 
		RENROREX.Appirater.Init();

		RENROREX.Appirater.SetAppId(IOSAppStore.AppId);
		RENROREX.Appirater.SetDaysUntilPrompt(2);
		RENROREX.Appirater.SetUsesUntilPrompt(0);
		RENROREX.Appirater.SetSignificantEventsUntilPrompt(24);
		RENROREX.Appirater.SetTimeBeforeReminding(2);

		RENROREX.Appirater.DidDeclineToRate += delegate()
		{
			signal.Dispatch(new AppratingDeclined());
		};
	
		RENROREX.Appirater.DidOptToRate += delegate()
		{
			signal.Dispatch(new AppratingAccepted());
		};
	
		RENROREX.Appirater.DidOptToRemindLater += delegate()
		{
			signal.Dispatch(new AppratingRemindLater());
		};
		
		RENROREX.Appirater.AppLaunched();
	}

	void Update()
	{
	}

	void OnApplicationPause(bool hidden)
	{
		// Unity passes false when the app resumes, so only resumes are reported.
		if (false == hidden)
		{
			RENROREX.Appirater.AppEnteredForeground();
		}
	}
}
