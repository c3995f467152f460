// Stand-in for Unity's Social API (a sign-in service, not rebuilt): signing in succeeds, and
// showing the achievements or leaderboard UI is recorded.
using System;

namespace UnityEngine
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public static class Social
    {
        private sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                Engine.Record("social", "signed in");
                callback(true);
            }
        }

        private static LocalUser user = new LocalUser();

        static Social()
        {
            // A host reset signs the user out by making a new, unauthenticated user, which Unity's
            // Social API has no counterpart for.
            Engine.Resetting += () => user = new LocalUser();
        }

        public static ILocalUser localUser
        {
            get { return user; }
        }

        public static void ShowAchievementsUI()
        {
            Engine.Record("social", "achievements UI shown");
        }

        public static void ShowLeaderboardUI()
        {
            Engine.Record("social", "leaderboard UI shown");
        }
    }
}
