// Plain stand-ins for the EasyMobile plug-in's services (runtime, ads, game services, in-app
// purchasing, store review, recorder, MiniJSON): not the plug-in, and no ad, store or sign-in service
// is reached. Ads and rating requests are recorded; purchasing is never initialized (unpaid); game
// services sign in a local user and keep unlocked achievements and reported scores.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EasyMobile
{
    public static class RuntimeManager
    {
        private static bool initialized;

        public static bool IsInitialized()
        {
            return initialized;
        }

        /// <summary>
        /// Only sets the flag here, whereas the plug-in's Init also brings up its enabled services.
        /// </summary>
        public static void Init()
        {
            initialized = true;
        }
    }

    public enum AdNetwork
    {
        AdMob,
        UnityAds
    }

    public enum BannerAdPosition
    {
        Top,
        Bottom,
        BottomRight
    }

    public class BannerAdSize
    {
        public static readonly BannerAdSize Banner = new BannerAdSize();
    }

    public static class Advertising
    {
        private static bool interstitialLoaded;

        /// <summary>
        /// How many interstitials were shown.
        /// </summary>
        public static int InterstitialsShown { get; private set; }

        public static bool IsBannerShown { get; private set; }

        public static void GrantDataPrivacyConsent()
        {
        }

        public static void GrantDataPrivacyConsent(AdNetwork network)
        {
        }

        public static void LoadInterstitialAd()
        {
            interstitialLoaded = true;
        }

        public static bool IsInterstitialAdReady()
        {
            return interstitialLoaded;
        }

        public static void ShowInterstitialAd()
        {
            InterstitialsShown++;
        }

        /// <summary>
        /// Position and size are ignored and only the shown flag changes, where the plug-in places
        /// a banner of that size on screen.
        /// </summary>
        public static void ShowBannerAd(BannerAdPosition position, BannerAdSize size)
        {
            IsBannerShown = true;
        }

        public static void HideBannerAd()
        {
            IsBannerShown = false;
        }

        internal static void Reset()
        {
            interstitialLoaded = false;
            InterstitialsShown = 0;
            IsBannerShown = false;
        }
    }

    public class LocalUserProfile
    {
        public string id;
    }

    public static class GameServices
    {
        private static bool initialized;

        public static event Action UserLoginSucceeded;
        /// <summary>
        /// Never raised in this stub, since sign-in here always succeeds.
        /// </summary>
        public static event Action UserLoginFailed;

        public static LocalUserProfile LocalUser { get; private set; }

        public static readonly List<string> UnlockedAchievements = new List<string>();
        public static readonly Dictionary<string, long> ReportedScores = new Dictionary<string, long>();

        /// <summary>
        /// Signs in a local user, GAME_USER else the system's user name, on the next frame, as a
        /// real sign-in answers later.
        /// </summary>
        public static void Init()
        {
            UnityEngine.EngineLoop.nextFrame.Add(() =>
            {
                string id = Environment.GetEnvironmentVariable("GAME_USER");
                LocalUser = new LocalUserProfile { id = string.IsNullOrEmpty(id) ? Environment.UserName : id };
                initialized = true;
                UserLoginSucceeded?.Invoke();
            });
        }

        public static bool IsInitialized()
        {
            return initialized;
        }

        public static void UnlockAchievement(string achievementName)
        {
            if (!UnlockedAchievements.Contains(achievementName))
            {
                UnlockedAchievements.Add(achievementName);
            }
        }

        /// <summary>
        /// Stores the score and answers true at once, while the plug-in sends it to the platform's
        /// leaderboard and answers when that reports back.
        /// </summary>
        public static void ReportScore(long score, string leaderboardName, Action<bool> callback)
        {
            ReportedScores[leaderboardName] = score;
            callback?.Invoke(true);
        }

        public static void ShowAchievementsUI()
        {
            // Writes the list to the console instead of opening the platform's achievements
            // screen.
            Console.WriteLine("Achievements: " + string.Join(", ", UnlockedAchievements));
        }

        public static void ShowLeaderboardUI(string leaderboardName)
        {
            Console.WriteLine("Leaderboard " + leaderboardName + ": " + (ReportedScores.TryGetValue(leaderboardName, out long score) ? score.ToString() : "no score"));
        }

        internal static void Reset()
        {
            initialized = false;
            LocalUser = null;
            UserLoginSucceeded = null;
            UserLoginFailed = null;
            UnlockedAchievements.Clear();
            ReportedScores.Clear();
            Advertising.Reset();
            StoreReview.RatingRequests = 0;
        }
    }

    /// <summary>
    /// Never initialized: nothing is bought here.
    /// </summary>
    public static class InAppPurchasing
    {
        public static bool IsInitialized()
        {
            return false;
        }
    }

    public static class StoreReview
    {
        public static int RatingRequests { get; internal set; }

        public static bool CanRequestRating()
        {
            return true;
        }

        public static void RequestRating()
        {
            RatingRequests++;
        }
    }

    public class Recorder
    {
    }

    public class AnimatedClip
    {
    }
}

namespace EasyMobile.MiniJSON
{
    public static class Json
    {
        public static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
