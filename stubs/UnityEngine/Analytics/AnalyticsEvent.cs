// Stand-in for Unity Analytics standard events (UnityEngine.Analytics): nothing is sent or recorded.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled }
    public enum StoreType { Soft, Premium }

    /// <summary>Every event answers AnalyticsDisabled: analytics is off in this build.</summary>
    public static class AnalyticsEvent
    {
        public static AnalyticsResult LevelStart(string levelName, IDictionary<string, object> eventData = null) => AnalyticsResult.AnalyticsDisabled;
        public static AnalyticsResult StoreOpened(StoreType storeType, IDictionary<string, object> eventData = null) => AnalyticsResult.AnalyticsDisabled;
        public static AnalyticsResult TutorialStart(string tutorialId = null, IDictionary<string, object> eventData = null) => AnalyticsResult.AnalyticsDisabled;
        public static AnalyticsResult TutorialStep(int stepIndex, string tutorialId = null, IDictionary<string, object> eventData = null) => AnalyticsResult.AnalyticsDisabled;
    }
}
