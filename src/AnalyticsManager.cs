/*
 * Forwards game events (screens, timings, social actions, purchases, gameplay, ads and errors) to
 * both the Google Analytics tracker component on the same GameObject and to PlayFab player events.
 * Awake configures the tracker and routes every Unity error log into LogError. Start sets up user
 * and init-data hooks, and starts a coroutine that sends queued hits each second. Once a user is
 * initialized and init data has downloaded, the login event and custom dimensions are set. The
 * static log methods all use the static tracker assigned in Awake, so they need Awake to have run
 * first; PlayFab events are skipped while no user is logged in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.FreeChest;
using Assets.Scripts.Items;
using Assets.Scripts.User;
using Core.InitData;
using ZenleRix;
using PlayFab;
using PlayFab.ClientModels;
using Random = System.Random;
using UniRx;
using UnityEngine;

public class AnalyticsManager : Singleton<AnalyticsManager>
{
    /// <summary>
    /// Shared by every static method; it stays null until Awake runs, so earlier calls throw.
    /// </summary>
    private static GoogleAnalyticsV4 ga;

    /// <summary>
    /// One WaitForSeconds instance is reused by DispatchHits for every one-second pause instead of
    /// allocating a new one each pass.
    /// </summary>
    private WaitForSeconds oneSecondWait = new WaitForSeconds(1);

    /// <summary>
    /// Stage and release platform joined by a colon; sent as custom dimension 4.
    /// </summary>
    private string Platform
    {
        get { return string.Format("{0}:{1}", BuildInfo.instance.stage, BuildInfo.instance.ReleasePlatform); }
    }

    /// <summary>
    /// Flipped by the "Analytics" debug console command, which prints the new value.
    /// </summary>
    private static bool logsEnabled;

    /// <summary>
    /// Set by the init-data handler registered in Start; WaitForInitDataDownloaded checks it every
    /// frame until it is true.
    /// </summary>
    private bool initDataDownloaded;

    public AnalyticsManager()
    {
    }

    /// <summary>
    /// Sent as custom dimension 2, read from the device at the moment the user initializes.
    /// </summary>
    private static string ModelInfo
    {
        get { return "Model: " + SystemInfo.deviceModel + " Cores: " + Environment.ProcessorCount + " Memory: " + SystemInfo.systemMemorySize + " MB" + "System: " + SystemInfo.operatingSystem; }
    }

    /// <summary>
    /// Screen size in pixels when the user initializes; sent as custom dimension 3 and not updated
    /// afterwards.
    /// </summary>
    private static string Resolution
    {
        get { return "Width: " + Screen.width + " Height: " + Screen.height; }
    }

    protected override void Awake()
    {
        base.Awake();
        // The GoogleAnalyticsV4 component must be on this same GameObject.
        ga = GetComponent<GoogleAnalyticsV4>();

        BuildInfo buildInfo = BuildInfo.instance;
        // The version reported to the tracker has the form
        // shortStage_version_releaseVersion>platform.
        ga.bundleVersion = string.Format("{0}_{1}_{2}>{3}", BuildInfo.StageToShortString(buildInfo.stage), buildInfo.version,
            buildInfo.ReleaseVersion, buildInfo.ReleasePlatform);
        ga.bundleIdentifier = Application.bundleIdentifier;
        // With dryRun off, hits are really sent, and only warnings and worse are logged by the
        // tracker.
        ga.dryRun = false;
        ga.logLevel = GoogleAnalyticsV4.DebugMode.WARNING;

        // Removed again in OnDestroy so that a destroyed manager no longer receives log messages.
        Application.logMessageReceived += ApplicationOnLogMessageReceived;
    }

    private void ApplicationOnLogMessageReceived(string condition, string stackTrace, LogType type)
    {
        // Only LogType.Error is forwarded; Exception, Assert, Warning and Log messages are not
        // reported.
        if (type == LogType.Error)
        {
            LogError(condition, stackTrace);
        }
    }

    private void Start()
    {
        // Two handlers are attached to the same event: this one sets the tracker user ID at once,
        // and the one below waits for init data before it logs the login.
        UserProfileManager.instance.OnCurrentUserInitialize += InstanceOnOnCurrentUserInitialize;
        StartCoroutine(DispatchHits());

        UserProfileManager.instance.OnCurrentUserInitialize += instance_OnCurrentUserInitialize;

        InitDataManager.instance.OnInitDataDownloaded += (o) => { initDataDownloaded = true; };

        DebugConsole.RegisterCommand("Analytics", EnableAnalyticsLogs, null);
    }

    private object EnableAnalyticsLogs(string[] args)
    {
        logsEnabled = !logsEnabled;
        return logsEnabled;
    }

    private void instance_OnCurrentUserInitialize(UserProfile userProfile)
    {
        // Runs as a coroutine so that it can wait for init data without blocking the event.
        StartCoroutine(WaitForInitDataDownloaded(userProfile));
    }

    public IEnumerator WaitForInitDataDownloaded(UserProfile userProfile)
    {
        // If init data has already arrived, the wait ends immediately.
        yield return new WaitWhile(()=>!initDataDownloaded);
        ga.LogEvent(new EventHitBuilder().SetEventCategory("Application")
            .SetEventAction("Login"));
        // Each dimension field name is CUSTOM_DIMENSION followed by the enum index, for example
        // index 5 for playerLevel.
        ga.SetOnTracker(new Field(Fields.CUSTOM_DIMENSION.ToString() + (int) AnalyticsCustomDimension.userId), userProfile.PlayFabId);
        ga.SetOnTracker(new Field(Fields.CUSTOM_DIMENSION.ToString() + (int) AnalyticsCustomDimension.playerLevel),
            userProfile.Data.Level.ToString());
        ga.SetOnTracker(new Field(Fields.CUSTOM_DIMENSION.ToString() + (int) AnalyticsCustomDimension.platform), Platform);
        ga.SetOnTracker(new Field(Fields.CUSTOM_DIMENSION.ToString() + (int) AnalyticsCustomDimension.resolution), Resolution);
        ga.SetOnTracker(new Field(Fields.CUSTOM_DIMENSION.ToString() + (int) AnalyticsCustomDimension.modelInfo), ModelInfo);
        // Keeps the level dimension current when the profile's Level changes later.
        userProfile.Data.OnBindingUpdate += Data_OnBindingUpdate;
    }

    private void Data_OnBindingUpdate(Foundation.Databinding.ObservableMessage message)
    {
        // Only "Level" updates matter here; every other binding message is ignored.
        if (message.Name == "Level")
        {
            ga.SetOnTracker(new Field(Fields.CUSTOM_DIMENSION.ToString() + (int)AnalyticsCustomDimension.playerLevel), message.Value.ToString());
        }
    }

    private void InstanceOnOnCurrentUserInitialize(UserProfile userProfile)
    {
        Log("User:" + userProfile.PlayFabId);
        ga.SetUserIDOverride(userProfile.PlayFabId);
    }

    public static void LogScreen(string screen)
    {
        // The check is case-sensitive and covers both backends. Any screen whose name contains
        // "Confirmation" is not logged at all, and screen must not be null.
        if (screen.Contains("Confirmation")) return;

        Log("screen:" + screen);
        ga.LogScreen(screen);

        LogPlayfabEvent("Screen", new KeyValuePair<PlayFabEventField, object>(PlayFabEventField.Screen, screen));
    }

    public static void LogTiming(string category, string timingName, long count)
    {
        Log("Timing: " + string.Format("{0}:{1}:{2}", category, timingName, count));
        ga.LogTiming(new TimingHitBuilder().SetTimingCategory(category).SetTimingName(timingName)
            .SetTimingInterval(count));

        // PlayFab gets the interval under Timing and the action as category_timingName, for
        // example "Load" and "Menu" give "Load_Menu".
        LogPlayfabEvent("Timing", new KeyValuePair<PlayFabEventField, object>(PlayFabEventField.Timing, count),
            new KeyValuePair<PlayFabEventField, object>(PlayFabEventField.Action,
                category + "_" + timingName));
    }

    public static void LogSocial(string network, string action, string target)
    {
        Log("Social:" + string.Format("{0}:{1}:{2}", network, action, target));
        ga.LogSocial(new SocialHitBuilder().SetSocialNetwork(network).SetSocialAction(action)
            .SetSocialTarget(target));

        LogPlayfabEvent("Social", 
            new KeyValuePair<PlayFabEventField, object>(PlayFabEventField.Action, action),
            new KeyValuePair<PlayFabEventField, object>(PlayFabEventField.Target, target),
            new KeyValuePair<PlayFabEventField, object>(PlayFabEventField.Network, network));
    }

    public static void LogTransaction(string item, double cost, string currency, string id)
    {
        // Google Analytics transaction and item hits are sent only for allowed currencies, after
        // normalization.
        currency = AnalyticsCurrencyConversion.TryNormalize(currency);
        if (AnalyticsAllowedCurrencies.IsAllowedCurrency(currency))
        {
            ga.LogTransaction(new TransactionHitBuilder().SetAffiliation(item).SetRevenue(cost)
                .SetCurrencyCode(currency)
                .SetTransactionID(id));

            BaseItem targetItem =
                ShopManager.instance.AllItems.FirstOrDefault((s) => s.ItemId == item);
            // If the id is not in the shop, the raw id is used as both name and SKU, with an empty
            // category.
            if (targetItem == null)
            {
                ga.LogItem(id, item, item, string.Empty, cost, 1, currency);
            }
            else
            {
                ga.LogItem(id, targetItem.DisplayName, targetItem.ItemId, targetItem.ItemClass.ToString(), cost, 1,
                    currency);
            }
        }
        else
        {
            Debug.Log("currency is not supported: " + currency);
        }

        UserProfile profile = UserProfileManager.instance.CurrentUser;
        // This event and the PlayFab event are sent whether or not the currency is allowed. The
        // value is cost times 100, truncated to long: a cost of 2.5 becomes 250. CurrentUser must
        // be set to read the level.
        ga.LogEvent("Transaction_Real", item, currency, (long)(cost * 100));
        LogPlayfabEvent("Transaction_Real",
            new KeyValuePair<PlayFabEventField, object>(PlayFabEventField.Cost, cost),
            new KeyValuePair<PlayFabEventField, object>(PlayFabEventField.Item, item),
            new KeyValuePair<PlayFabEventField, object>(PlayFabEventField.Currency, currency),
            new KeyValuePair<PlayFabEventField, object>(PlayFabEventField.Level, profile.Data.Level));
    }

    private static void Log(string s)
    {
    }

    private IEnumerator DispatchHits()
    {
        // Runs for as long as the GameObject is active, sending queued hits once per second.
        while (true)
        {
            ga.DispatchHits();
            yield return oneSecondWait;
        }
    }

    /// <summary>
    /// The numbers are the Google Analytics custom dimension indices used in field names; testAB is
    /// not set in this class.
    /// </summary>
    public enum AnalyticsCustomDimension
    {
        userId = 1,
        modelInfo = 2,
        resolution = 3,
        platform = 4,
        playerLevel = 5,
        testAB = 6
    }

    /// <summary>
    /// Member names become the PlayFab body keys through ToString, so renaming a member changes the
    /// key that is sent.
    /// </summary>
    public enum PlayFabEventField
    {
        Screen,
        Timing,
        Action,
        Target,
        Cost,
        Item,
        Currency,
        Network,
        Coins,
        BestScore,
        Score,
        Bounces,
        Styke,
        Booster,
        Level,
        Speed,
        FailAnim,
        Revives,
        Elapsed,
        Perfect,
        Label,
        Value,
        Message,
        StackTrace
    }

    public static void LogPlayfabEvent(string eventName,
        params KeyValuePair<PlayFabEventField, object>[] data)
    {
        // Before login, the event is dropped; nothing is queued for later.
        if (!UserProfileManager.instance.IsLogIn)
        {
            return;
        }

        try
        {
            WriteClientPlayerEventRequest request = new WriteClientPlayerEventRequest()
            {
                EventName = eventName,
                Body = data.ToDictionary(s => s.Key.ToString(), s=>s.Value)
            };
            PlayFabClientAPI.WritePlayerEvent(request, ResultCallback, ErrorCallback, null);
        }
        catch (Exception exception)
        {
            // Logged as an exception, not an error, so it does not come back through
            // ApplicationOnLogMessageReceived as another Error event that would fail the same way.
            Debug.LogException(exception);
        }
        
    }

    private static void ErrorCallback(PlayFabError error)
    {
    }

    private static void ResultCallback(WriteEventResponse writeEventResponse)
    {
    }

    public static void LogTransactionStart(BaseItem item, string platform)
    {
        // The item price is cast to int before it is sent as the event value.
        ga.LogEvent("Transaction", "Start", item.ItemId, (long)(int)item.Price);

        LogPlayfabEvent("Transaction_Start",
            new KeyValuePair<PlayFabEventField, object>(PlayFabEventField.Item, item.ItemId));
    }

    public static void LogItemBought(string itemId, int coinPrice, string currency)
    {
        UserProfile profile = UserProfileManager.instance.CurrentUser;
        // Category Transaction_VC, with the currency as action, the item id as label and the coin
        // price as value.
        ga.LogEvent("Transaction_VC", currency, itemId, coinPrice);

        LogPlayfabEvent("Transaction_VC",
            new KeyValuePair<PlayFabEventField, object>(PlayFabEventField.Item, itemId),
            new KeyValuePair<PlayFabEventField, object>(PlayFabEventField.Coins, coinPrice),
            new KeyValuePair<PlayFabEventField, object>(PlayFabEventField.Level, profile.Data.Level));
    }

    public static void LogGamePlay(string name, string label = "NONE", long value = 0)
    {
        Log("GamePlay: " + string.Format("{0}:{1}:{2}", name, label, value));
        ga.LogEvent("GamePlay", name, label, value);

        // The event name is "GamePlay" with name appended and no separator, for example
        // "GamePlayStart".
        LogPlayfabEvent("GamePlay" + name,
            new KeyValuePair<PlayFabEventField, object>(PlayFabEventField.Label, label),
            new KeyValuePair<PlayFabEventField, object>(PlayFabEventField.Value, value));
    }

    public static void EndSession()
    {
        // Ends the current tracker session.
        ga.StopSession();
    }

    public static void LogAd(string name, string label = "NONE", long value = 0)
    {
        ga.LogEvent("Ad", name, label, value);

        // Named the same way as gameplay events, for example "AdShown".
        LogPlayfabEvent("Ad" + name,
            new KeyValuePair<PlayFabEventField, object>(PlayFabEventField.Label, label),
            new KeyValuePair<PlayFabEventField, object>(PlayFabEventField.Value, value));
    }

    public static void LogError(string message, string stack)
    {
        // Sent to the tracker as a non-fatal exception.
        ga.LogException(message, false);

        LogPlayfabEvent("Error", new KeyValuePair<PlayFabEventField, object>(PlayFabEventField.Message, message),
            new KeyValuePair<PlayFabEventField, object>(PlayFabEventField.StackTrace,
                stack != null && stack.Length > 400 ? stack.Substring(0, 400) : stack));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Application.logMessageReceived -= ApplicationOnLogMessageReceived;
    }
}
