namespace GooglePlayGames
{
    public class PluginVersion
    {
        /// <summary>
        /// Public constants are compiled into referencing assemblies, which keep old values until
        /// rebuilt.
        /// </summary>
        public const int VersionInt = 2306;

        public const string VersionString = "0.9.02";

        /// <summary>
        /// The minimum required gms core version code for the plugin.
        /// </summary>
        public const long MinGmsCoreVersionCode = 4452000;
    }
}
