// Stand-in for the Google Play Games plugin: the two clients that PlayGamesClientFactory hands out.
// Nobody is signed in here, so neither client does anything.
namespace GooglePlayGames.BasicApi
{
	public interface IPlayGamesClient
	{
	}

	public class DummyClient : IPlayGamesClient
	{
	}
}

namespace GooglePlayGames.Android
{
	public class AndroidClient : GooglePlayGames.BasicApi.IPlayGamesClient
	{
	}
}
