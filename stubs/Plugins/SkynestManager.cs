// Stand-in for the publisher SDK's manager (SkynestManager), written for this project: the settings
// the game gives the SDK.
public class SkynestManager
{
	// The credentials of the game's client at the publisher.
	public static SkynestIdentity.Credentials CustomCredentials = new SkynestIdentity.Credentials();
}
