using RENROREX.Signals;

/// <summary>
/// The player's Facebook connection, which the friends leaderboards need. It is available once
/// Facebook is initialised. Connecting logs in through Facebook and tells the game with
/// SocialFriendsConnected; disconnecting logs out and tells it with SocialFriendsDisconnected.
/// </summary>
public class SocialFriends : RENROREX.BehaviourSingleton<SocialFriends>
{
	private const string Permissions = "public_profile,user_friends";

	public bool IsAvailable
	{
		get { return FB.IsInitialized; }
	}

	public bool IsConnected
	{
		get { return FB.IsLoggedIn; }
	}

	/// <summary>
	/// A login that fails or is cancelled tells nothing.
	/// </summary>
	public void Connect()
	{
		FB.Login(Permissions, (FBResult result) =>
		{
			if (FB.IsLoggedIn)
			{
				new BubbleSignal(transform).Dispatch(new SocialFriendsConnected());
			}
		});
	}

	public void Disconnect()
	{
		FB.Logout();
		new BubbleSignal(transform).Dispatch(new SocialFriendsDisconnected());
	}
}
