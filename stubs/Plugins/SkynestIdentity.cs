// Stand-in for the publisher SDK's identity (SkynestIdentity, MilenorIdentity), written for this
// project. The SDK's anonymous guest user is there from the start and nobody else logs in, so no
// login event is ever raised.
using System;

public class SkynestIdentity
{
	public enum UserType
	{
		UserNotAvailable,
		Anonymous
	}

	public enum ErrorCode
	{
		NoError
	}

	public class Credentials
	{
		public string ClientID = "";
	}

	// The guest's account id.
	internal const string GuestAccountId = "guest";

#pragma warning disable 0067
	public static event Action LoggedIn;
	public static event Action<ErrorCode, string> LoginError;
#pragma warning restore 0067

	public static UserType getStatus()
	{
		return UserType.Anonymous;
	}
}

public class MilenorIdentity
{
	// The account id of the user signed in to the SDK: the guest.
	public static string getSharedAccountId()
	{
		return SkynestIdentity.GuestAccountId;
	}
}
