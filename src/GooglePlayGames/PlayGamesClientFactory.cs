/*
 * Chooses which Play Games client implementation to create for the current runtime.
 */
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    internal class PlayGamesClientFactory
    {
        internal static IPlayGamesClient GetPlatformPlayGamesClient()
        {
            // Inside the Unity editor a DummyClient is returned; any other runtime gets an
            // AndroidClient.
            if (UnityEngine.Application.isEditor)
            {
                return new GooglePlayGames.BasicApi.DummyClient();
            }
            return new GooglePlayGames.Android.AndroidClient();
        }
    }
}
