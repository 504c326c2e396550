// Stand-in for the Google Play Games plugin (GooglePlayGames, GooglePlayGames.BasicApi) and Unity's
// social API (UnityEngine.Social, UnityEngine.SocialPlatforms). No one signs in here: Authenticate
// logs what it is asked and answers false on the engine loop, unless a test set
// StandInSignIn.NextSignInUserId, in which case the next Authenticate answers true with that id.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    // The stand-in's own controls, for the tests.
    public static class StandInSignIn
    {
        // One-shot: when a test sets it, the next Authenticate succeeds as this user and clears it.
        // Nothing in the stand-in or the host sets it.
        public static string NextSignInUserId { get; set; }

        internal static readonly StandInLocalUser LocalUser = new StandInLocalUser();
    }

    internal class StandInLocalUser : ILocalUser
    {
        public string userName { get; private set; }
        public string id { get; private set; }
        public bool authenticated { get; private set; }

        internal StandInLocalUser()
        {
            SignOut();
        }

        public void Authenticate(Action<bool> callback)
        {
            string userId = StandInSignIn.NextSignInUserId;
            StandInSignIn.NextSignInUserId = null;
            bool success = !string.IsNullOrEmpty(userId);
            Debug.Log("Social: Authenticate, " + (success ? "signed in as " + userId + " (set by a test)" : "not signed in"));
            Engine.Post(() =>
            {
                if (success)
                {
                    id = userId;
                    userName = userId;
                    authenticated = true;
                }
                if (callback != null)
                {
                    callback(success);
                }
            });
        }

        internal void SignOut()
        {
            id = string.Empty;
            userName = string.Empty;
            authenticated = false;
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ILocalUser localUser
        {
            get { return StandInSignIn.LocalUser; }
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;
    using UnityEngine;

    public class PlayGamesPlatform
    {
        private static readonly PlayGamesPlatform instance = new PlayGamesPlatform();

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get { return instance; }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            Debug.Log("PlayGamesPlatform: InitializeInstance");
        }

        public static PlayGamesPlatform Activate()
        {
            Debug.Log("PlayGamesPlatform: Activate");
            return instance;
        }

        public void SignOut()
        {
            Debug.Log("PlayGamesPlatform: SignOut");
            StandInSignIn.LocalUser.SignOut();
        }
    }
}
