// Stand-in for the GameAnalytics SDK: records the events it is given in GameAnalytics.Events.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        /// <summary>"design:Name", "design:Name:Value" (invariant culture), "progression:Status:Name"; nothing before Initialize.</summary>
        public static readonly List<string> Events = new List<string>();
        public static bool Initialized { get; private set; }

        public static void Initialize() { Initialized = true; }

        public static void Reset() { Events.Clear(); Initialized = false; }

        public static void NewDesignEvent(string eventName) => Add("design:" + eventName);

        public static void NewDesignEvent(string eventName, float eventValue) =>
            Add("design:" + eventName + ":" + eventValue.ToString(CultureInfo.InvariantCulture));

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01) =>
            Add("progression:" + progressionStatus + ":" + progression01);

        static void Add(string e)
        {
            // This stub keeps events only in the Events list; the real SDK batches them and sends
            // them to the GameAnalytics service.
            if (Initialized) Events.Add(e);
            else Debug.LogWarning("GameAnalytics is not initialized, event dropped: " + e);
        }
    }
}
