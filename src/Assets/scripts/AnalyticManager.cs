/*
 * Forwards the game's analytics to FirebaseAnalytics. Plain events can carry an optional integer
 * under the parameter "value". UI and game-design events get names built from a fixed prefix and
 * the given parts. User properties hold best kill, score, survive time and ad counts as text.
 */
using Firebase.Analytics;

// The game's analytics, handed on to Firebase.
public static class AnalyticManager
{
    public static void SendEvent(string eventName)
    {
        FirebaseAnalytics.LogEvent(eventName);
    }

    public static void SendEvent(string eventName, int value)
    {
        FirebaseAnalytics.LogEvent(eventName, "value", value);
    }

    public static void LogUI_ButtonEvent(string screen, string button, string detail)
    {
        // The name joins its parts with colons, so LogUI_ButtonEvent("deadScene", "play",
        // "default") logs "UI:Button:deadScene:play:default".
        FirebaseAnalytics.LogEvent(string.Join(":", "UI", "Button", screen, button, detail));
    }

    public static void LogUI_ButtonEvent(string screen, string button, string detail, int value)
    {
        FirebaseAnalytics.LogEvent(string.Join(":", "UI", "Button", screen, button, detail), "value", value);
    }

    public static void LogUI_PopupEvent(string popup, string detail)
    {
        FirebaseAnalytics.LogEvent(string.Join(":", "UI", "Popup", popup, detail));
    }

    public static void LogGD_PlayerEvent(string category, string stat, string detail)
    {
        // The name is built the same way, with the prefix GD:Player.
        FirebaseAnalytics.LogEvent(string.Join(":", "GD", "Player", category, stat, detail));
    }

    public static void LogGD_PlayerEvent(string category, string stat, string detail, int value)
    {
        FirebaseAnalytics.LogEvent(string.Join(":", "GD", "Player", category, stat, detail), "value", value);
    }

    /// <summary>
    /// Custom dimensions 01 to 03 are the user properties BestKill, BestScore and BestSurvivalTime.
    /// </summary>
    public static void SetGameAnalyticCustomDimension01(int bestKill)
    {
        FirebaseAnalytics.SetUserProperty("BestKill", bestKill.ToString());
    }

    public static void SetGameAnalyticCustomDimension02(int bestScore)
    {
        FirebaseAnalytics.SetUserProperty("BestScore", bestScore.ToString());
    }

    public static void SetGameAnalyticCustomDimension03(int bestSurviveTime)
    {
        FirebaseAnalytics.SetUserProperty("BestSurvivalTime", bestSurviveTime.ToString());
    }

    public static void SetInterstitialFirebaseAnalyticUserProperty(int interstitialCount)
    {
        FirebaseAnalytics.SetUserProperty("InterstitialCount", interstitialCount.ToString());
    }

    public static void SetRewardedFirebaseAnalyticUserProperty(int rewardedCount)
    {
        FirebaseAnalytics.SetUserProperty("RewardedCount", rewardedCount.ToString());
    }
}
