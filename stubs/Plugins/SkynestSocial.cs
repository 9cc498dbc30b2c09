// Stand-in for the publisher SDK's social side (SkynestSocialManager, AppRequest, SocialService,
// MilenorFriendsStore, MilenorUser), written for this project. Nobody is signed in to a social
// service, so an app request fails with FAILED on a later frame and there are no friends.
using System;
using System.Collections.Generic;

public enum SocialService
{
	SOCIAL_SERVICE_FACEBOOK
}

// An invitation to the game sent to friends.
public class AppRequest
{
	public enum UserInteractionMode
	{
		PROMPT_CONFIRMATION_SUGGESTED
	}

	public string message;
	public string title;
	public string[] userIds;
	public UserInteractionMode userInteractionMode;
}

public class SkynestSocialManager
{
	public enum RequestError
	{
		FAILED
	}

	public static void SendAppRequest(AppRequest request, SocialService service, Action<SocialService> success, Action<RequestError, SocialService> error)
	{
		LaterFrame.Run(() => error(RequestError.FAILED, service));
	}
}

public class MilenorUser
{
	public enum UserType
	{
		Social
	}

	readonly Dictionary<UserType, string> m_names = new Dictionary<UserType, string>();

	// The user's name on the given kind of account.
	public string GetName(UserType type)
	{
		string name;
		m_names.TryGetValue(type, out name);
		return name;
	}
}

// The signed-in user's friends, by account id.
public class MilenorFriendsStore
{
	static readonly Dictionary<string, MilenorUser> s_friends = new Dictionary<string, MilenorUser>();

	// Raised when the friends list has been fetched again; with nobody signed in it never is.
#pragma warning disable 0067
	public static event Action Refreshed;
#pragma warning restore 0067

	public static MilenorUser GetFriend(string accountId)
	{
		MilenorUser friend;
		s_friends.TryGetValue(accountId, out friend);
		return friend;
	}
}
