using UnityEngine;

namespace Dig.Common
{
    /// <summary>
    /// Signs in to the platform's game service through Unity's Social API and shows its
    /// achievements and leaderboard UI, signing in first where asked.
    /// </summary>
    public class SocialUtils : MonoBehaviour
    {
        public delegate void LoginCompleteEventHandler(bool loginSuccessful, bool showAchievementsUI, bool showLeaderboardUI);
        public event LoginCompleteEventHandler LoginComplete;

        /// <summary>
        /// Unity's Social API signs in one way only, so interactive changes nothing. The two UI flags
        /// come back with LoginComplete, for its handler to show that UI.
        /// </summary>
        public void LoginToGameHub(bool interactive, bool showAchievementsUI, bool showLeaderboardUI)
        {
            Social.localUser.Authenticate(success =>
            {
                if (LoginComplete != null)
                    LoginComplete(success, showAchievementsUI, showLeaderboardUI);
            });
        }

        public void ShowAchievementsUI(bool loginFirst)
        {
            if (IsLoggedIntoGameHub())
                Social.ShowAchievementsUI();
            else if (loginFirst)
                LoginToGameHub(true, true, false);
        }

        public void ShowLeaderboardUI(bool loginFirst)
        {
            if (IsLoggedIntoGameHub())
                Social.ShowLeaderboardUI();
            else if (loginFirst)
                LoginToGameHub(true, false, true);
        }

        public bool IsLoggedIntoGameHub()
        {
            return Social.localUser.authenticated;
        }
    }
}
