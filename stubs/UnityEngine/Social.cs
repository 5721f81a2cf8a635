// Stand-in for the platform's sign-in and achievements (UnityEngine.Social, Game Center or Google
// Play): the local user signs in offline, reported progress is recorded and printed, and the
// achievements view prints what was recorded.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }

        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private static readonly Dictionary<string, double> progress = new Dictionary<string, double>();

        public static ILocalUser localUser { get; } = new LocalUser();

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Social.progress[achievementID] = progress;
            Debug.Log("Achievement " + achievementID + ": " + progress + "%");
            callback?.Invoke(true);
        }

        public static void ShowAchievementsUI()
        {
            Debug.Log("Achievements view: " + progress.Count + " reported");

            foreach (KeyValuePair<string, double> entry in progress)
            {
                Debug.Log("  " + entry.Key + ": " + entry.Value + "%");
            }
        }

        private class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                Debug.Log("Signed in to the platform's achievements (offline stand-in)");
                callback?.Invoke(true);
            }
        }
    }
}
