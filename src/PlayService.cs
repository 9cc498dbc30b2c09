using UnityEngine;
using RENROREX.Signals;

/// <summary>
/// Sign-in to the platform's game service (Play Games, Game Center) through Social, from the
/// settings. A sign-in tells the game the player's id with
/// GameCenterLoggedIn.
/// </summary>
public class PlayService : MonoBehaviour
{
	public static PlayService Instance { get; private set; }

	public bool Authenticated { get; private set; }

	private BubbleSignal m_signal;

	void Awake()
	{
		Instance = this;
		m_signal = new BubbleSignal(transform);
	}

	public void Authenticate()
	{
		Social.localUser.Authenticate((bool success) =>
		{
			Authenticated = success;
			if (success)
			{
				m_signal.Dispatch(new GameCenterLoggedIn(Social.localUser.id));
			}
		});
	}

	/// <summary>
	/// Social has no sign-out, so the game only stops counting the player as signed in.
	/// </summary>
	public void Signout()
	{
		Authenticated = false;
	}
}
