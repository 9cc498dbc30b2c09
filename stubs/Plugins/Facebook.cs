// Stand-in for the Facebook SDK (FB, FBResult, Facebook.HttpMethod), written for this project.
// Nobody is signed in: Init completes, a login fails, IsLoggedIn is false, a feed post is not made,
// and a Graph API call answers "not signed in" through its callback on a later frame.
using UnityEngine;
using Facebook;

namespace Facebook
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isGameShown);
	public delegate void FacebookDelegate(FBResult result);

	public enum HttpMethod
	{
		POST
	}
}

public class FBResult
{
	internal FBResult(string text, string error)
	{
		Text = text;
		Error = error;
	}

	public string Text { get; private set; }
	public string Error { get; private set; }
}

public class FB
{
	public static bool IsInitialized { get; private set; }

	public static bool IsLoggedIn
	{
		get { return false; }
	}

	// The SDK is ready at once; no dialog ever hides the game, so onHideUnity is not called.
	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
	{
		IsInitialized = true;
		onInitComplete();
	}

	// Nobody can sign in here: the login ends on a later frame with an error.
	public static void Login(string scope, FacebookDelegate callback)
	{
		LaterFrame.Run(() => callback(new FBResult(null, "Login failed")));
	}

	public static void Logout()
	{
	}

	// Posting to the feed needs a signed-in user, so nothing is posted.
	public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription)
	{
	}

	public static void API(string query, HttpMethod method, FacebookDelegate callback, WWWForm formData)
	{
		LaterFrame.Run(() => callback(new FBResult(null, "Not signed in to Facebook")));
	}
}
