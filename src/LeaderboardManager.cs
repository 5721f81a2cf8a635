using UnityEngine;

/// <summary>
/// Sign-in to the platform's social service (Game Center or Google Play) and its achievements view.
/// </summary>
public static class LeaderboardManager
{
    public static bool CheckInternetConnection()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    public static void AuthenticateToSocialPlatform()
    {
        Social.localUser.Authenticate((success) =>
        {
            Debug.Log("AuthenticateToSocialPlatform: " + (success ? "PASS" : "FAIL"));
        });
    }

    // Signs the local user in first when needed.
    public static void ShowAchievement()
    {
        if (Social.localUser.authenticated)
        {
            Social.ShowAchievementsUI();
            return;
        }

        Social.localUser.Authenticate((success) =>
        {
            if (success)
            {
                Social.ShowAchievementsUI();
            }
        });
    }
}
