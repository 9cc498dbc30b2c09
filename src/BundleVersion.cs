/*
 * Returns the GameConfig "version" option, or "0.0.1" when it is not set.
 */
using RENROREX;

public static class BundleVersion {
	public static string GetVersion() {
		return Singleton<GameConfig>.Instance.GetOption("version", "0.0.1");
	}
}
