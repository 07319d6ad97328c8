using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test starts from an engine reset, a new server and untouched stand-ins, with the game's
/// static state as on a fresh start.
/// </summary>
public abstract class GameTest
{
    protected GameTest()
    {
        Engine.Reset();
        PlayFab.PlayFabServer.Reset();
        GooglePlayGames.PlayGamesPlatform.Reset();
        UnityEngine.Purchasing.UnityPurchasing.Reset();
        GameAnalyticsSDK.GameAnalytics.Reset();
        ChartboostSDK.Chartboost.Reset();
        SetStatic(typeof(BrandscreenHandler), "wasAlreadyLoggedIn", false);
        GlobalAppData.fallDownElu = false;
        GlobalAppData.m_StoreController = null;
        GlobalSounds.musicSetting = GlobalSounds.soundSetting = 1;
        SelfCloseablePopup.isOpen = SmoothFlexibleCamera.letEluFly = false;
        LevelMenu.deactivatedBlinkingAt = -1;
        LevelButtonHandler.currentActiveLevelButton = null;
        CollectableItemHandler.localBoltCoins = CollectableItemHandler.localKeyCoins = CollectableItemHandler.localDrops = 0;
        SetStatic(typeof(ChestHandler), "collectAblesRemaining", 0);
    }

    static void SetStatic(System.Type type, string field, object value) =>
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);

    /// <summary>Sets a serialized field as the engine's serializer would.</summary>
    protected static void Set(object target, string field, object value) => Wire.Set(target, field, value);

    protected static T Get<T>(object target, string field) => Wire.Get<T>(target, field);

    /// <summary>A new scene object with one component.</summary>
    protected static T Make<T>(string name = null, GameObject parent = null) where T : Component
    {
        GameObject go = new GameObject(name ?? typeof(T).Name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
    }

    /// <summary>Steps frames until the condition holds, failing after the given game seconds.</summary>
    protected static void RunUntil(System.Func<bool> condition, float seconds = 10, string what = "condition")
    {
        for (float t = 0; !condition(); t += 1f / 30f)
        {
            Assert.True(t < seconds, "timed out waiting for " + what);
            Engine.Step();
        }
    }
}
