// Stand-in for Google Play Games for Unity (GooglePlayGames, GooglePlayGames.BasicApi), as
// NORNEVOPlatformService.cs calls it. There is no Play Games service here: the platform is set up
// and activated, and sign-in (Social.localUser.Authenticate) never authenticates, so the game goes
// on as a guest.
using UnityEngine;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private static PlayGamesPlatform _instance;

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (_instance == null) _instance = new PlayGamesPlatform();
                return _instance;
            }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (DebugLogEnabled) Debug.Log("[Play Games] InitializeInstance, saved games " + configuration.EnableSavedGames);
        }

        public static PlayGamesPlatform Activate()
        {
            if (DebugLogEnabled) Debug.Log("[Play Games] Activate");
            return Instance;
        }

        public void SignOut()
        {
            if (DebugLogEnabled) Debug.Log("[Play Games] SignOut");
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public bool EnableSavedGames { get; private set; }

        public class Builder
        {
            private bool _enableSavedGames;

            public Builder EnableSavedGames()
            {
                _enableSavedGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration { EnableSavedGames = _enableSavedGames };
            }
        }
    }
}
