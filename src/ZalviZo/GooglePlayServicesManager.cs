/*
 * Wraps Google Play Games sign-in and achievement reporting behind a connection State that other
 * components poll. Start activates the platform and signs in automatically unless the last attempt
 * failed, a flag kept in player prefs. Achievement reports reach the platform only while LoggedIn
 * with a non-empty id; otherwise they pass false to the callback at once. On builds whose Android
 * store is not Google Play, activation, sign-in and sign-out are skipped and State stays
 * LoggedOut.
 */
using UnityEngine;
using System;
using GooglePlayGames;

namespace ZalviZo
{
    public class GooglePlayServicesManager : Singleton<GooglePlayServicesManager>
    {
        public enum ConnectionState
        {
            LoggedOut,
            LoggingIn,
            LoggedIn
        }

        public ConnectionState State { get; private set; }

        /// <summary>
        /// Stored as 1 after a failed sign-in and 0 after a successful one.
        /// </summary>
        private static string s_declinedLoginKey = "GooglePlayServices_didDeclineLogin";

        void Start()
        {
            State = ConnectionState.LoggedOut;

            if (Singleton<BuildConfig>.Instance.GetCurrentBuildProfile().m_androidAppStore == BuildProfile.AndroidAppStoreType.GooglePlay)
            {
                PlayGamesPlatform.Activate();
                    
                // If we have never logged in or if our last login attem was succcessful, log in
                if (!HasDeclinedLogIn())
                {
                    LogIn();
                }
            }          
        }

        public void LogIn(Action<bool> callback = null)
        {
            if (Singleton<BuildConfig>.Instance.GetCurrentBuildProfile().m_androidAppStore == BuildProfile.AndroidAppStoreType.GooglePlay)
            {
                // Set before Authenticate so pollers show the busy state until the callback
                // assigns the result.
                State = ConnectionState.LoggingIn;
                Social.localUser.Authenticate((bool success) =>
                {
                    this.State = success ? ConnectionState.LoggedIn : ConnectionState.LoggedOut;
                    DebugLog.Log("[GooglePlayServicesManager] " + (success ? "Successfully Logged in!" : "Could not log in.."));
                    // Any failed attempt counts as declined and stops the next automatic sign-in
                    // in Start; a later explicit LogIn call can still succeed and clear it.
                    SetDeclinedLogIn(!success);

                    // Notify when we are done with the login process
                    if (callback != null)
                    {
                        callback(success);
                    }
                });
            }
        }

        public void LogOut()
        {
            if (Singleton<BuildConfig>.Instance.GetCurrentBuildProfile().m_androidAppStore == BuildProfile.AndroidAppStoreType.GooglePlay)
            {
                DebugLog.Log("[GooglePlayServicesManager] Logging out...");
                // Leaves the declined flag alone, so after a logout the next start still signs in
                // automatically if the last attempt had succeeded.
                this.State = ConnectionState.LoggedOut;
                ((PlayGamesPlatform)Social.Active).SignOut();
            }
        }

        public void ShowAchievementsUI()
        {
            // Does nothing unless LoggedIn, and gives no feedback.
            if (State == ConnectionState.LoggedIn)
            {
                ((PlayGamesPlatform)Social.Active).ShowAchievementsUI();
            }
        }

        public void ReportAchievementPercentageComplete(string achievementId, float progress, Action<bool> successCallback)
        {
            if (State == ConnectionState.LoggedIn && !string.IsNullOrEmpty(achievementId))
            {
                DebugLog.Log("[GooglePlayServicesManager] ReportAchievementPercentageComplete: " + achievementId + " - " + progress + "%");
                // Clamped after logging, so the log shows the value as passed; e.g. 150 is logged
                // as 150 and reported as 100.
                progress = Mathf.Clamp(progress, 0, 100);
                Social.ReportProgress(achievementId, progress, successCallback);
            }
            else if (successCallback != null)
            {
                successCallback(false);
            }
        }

        public void ReportAchievementProgressIncrementation(string achievementId, int increment, Action<bool> successCallback)
        {
            // The increment goes to the platform unchanged, with no clamp.
            if (State == ConnectionState.LoggedIn && !string.IsNullOrEmpty(achievementId))
            {
                ((PlayGamesPlatform)Social.Active).IncrementAchievement(achievementId, increment, successCallback);
            }
            else if (successCallback != null)
            {
                successCallback(false);
            }
        }

        public void ReportAchievementComplete(string achievementId, Action<bool> successCallback)
        {
            if (State == ConnectionState.LoggedIn && !string.IsNullOrEmpty(achievementId))
            {
                DebugLog.Log("[GooglePlayServicesManager] ReportAchievementComplete: " + achievementId);
                // 100 is full completion in the same 0 to 100 range used above.
                Social.ReportProgress(achievementId, 100.0f, successCallback);
            }
            else if (successCallback != null)
            {
                successCallback(false);
            }
        }

        private bool HasDeclinedLogIn()
        {
            if (PlayerPrefsWrapper.HasKey(s_declinedLoginKey))
            {
                // Any stored value other than 1 counts as not declined, as does a missing key.
                return PlayerPrefsWrapper.GetInt(s_declinedLoginKey) == 1;
            }
            return false;
        }

        private void SetDeclinedLogIn(bool didDecline)
        {
            PlayerPrefsWrapper.SetInt(s_declinedLoginKey, didDecline ? 1 : 0);
        }
    }
}
