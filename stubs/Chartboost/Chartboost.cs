// Stand-in for the Chartboost ad SDK: records ad requests in Chartboost.Requests; no ad is ever available or shown.
using System.Collections.Generic;

namespace ChartboostSDK
{
    public class CBLocation
    {
        readonly string name;
        CBLocation(string name) { this.name = name; }
        public override string ToString() => name;

        public static readonly CBLocation Default = new CBLocation("Default"), Startup = new CBLocation("Startup"),
            HomeScreen = new CBLocation("Home Screen"), MainMenu = new CBLocation("Main Menu"), GameScreen = new CBLocation("Game Screen"),
            Pause = new CBLocation("Pause"), LevelStart = new CBLocation("Level Start"), LevelComplete = new CBLocation("Level Complete"),
            GameOver = new CBLocation("Game Over"), Settings = new CBLocation("Settings"), Quit = new CBLocation("Quit");
    }

    public class Chartboost
    {
        /// <summary>"showInterstitial:Game Over", "cacheInterstitial:...", "hasInterstitial:..."</summary>
        public static readonly List<string> Requests = new List<string>();

        public static void Reset() { Requests.Clear(); }
        /// <summary>
        /// Only records the request, unlike Chartboost, which would display the ad.
        /// </summary>
        public static void showInterstitial(CBLocation location) { Requests.Add("showInterstitial:" + location); }
        public static void cacheInterstitial(CBLocation location) { Requests.Add("cacheInterstitial:" + location); }
        /// <summary>
        /// Always false in this stub, unlike Chartboost, which reports whether an interstitial is
        /// cached.
        /// </summary>
        public static bool hasInterstitial(CBLocation location) { Requests.Add("hasInterstitial:" + location); return false; }
    }
}
