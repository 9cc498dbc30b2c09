// Stand-in for the publisher SDK's ads (SkynestAds), written for this project. No ad is ever ready:
// a refreshed placement reports Failed on a later frame, nothing is shown, and no reward completes,
// so RewardChanged is never raised.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkynestAds
{
	public enum AdState
	{
		Ready,
		Shown,
		Failed
	}

	public enum RewardResult
	{
		Canceled,
		Completed,
		Confirmed,
		Clicked
	}

	// Draws a native ad's content once it is delivered.
	public interface IRenderable
	{
		bool OnRenderableReady(string placement, Texture2D texture);
		void OnRenderableShow(string placement);
		void OnRenderableHide(string placement);
	}

	public static event Action<string, AdState> StateChanged;
#pragma warning disable 0067
	public static event Action<string, RewardResult, string> RewardChanged;
#pragma warning restore 0067
	// Answers an action of an ad (placement, action); true when handled.
	public static Func<string, string, bool> ActionInvoked;

	// The placements, with the renderable of a native one.
	static readonly Dictionary<string, IRenderable> s_placements = new Dictionary<string, IRenderable>();

	// There is no ad server, so a session has nothing to set up.
	public static void StartSession()
	{
	}

	public static void AddPlacement(string placement)
	{
		s_placements[placement] = null;
	}

	// A banner at a place on the screen.
	public static void AddPlacement(string placement, int x, int y, int width, int height)
	{
		s_placements[placement] = null;
	}

	public static void AddPlacement(string placement, IRenderable renderable)
	{
		s_placements[placement] = renderable;
	}

	// Asks for a new ad for the placement; none comes.
	public static void Refresh(string placement)
	{
		if (!s_placements.ContainsKey(placement))
		{
			return;
		}
		LaterFrame.Run(() =>
		{
			if (StateChanged != null)
			{
				StateChanged(placement, AdState.Failed);
			}
		});
	}

	// No ad is ready, so none is shown, hidden or clicked.
	public static void ShowAd(string placement)
	{
	}

	public static void HideAd(string placement)
	{
	}

	public static void HandleClick(string placement)
	{
	}
}
