// Stand-in for the Google Analytics V4 Unity plug-in's tracker component (analytics service client): prints each hit and each value set on the tracker.
using System;
using System.Globalization;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public enum DebugMode
    {
        ERROR,
        WARNING,
        INFO,
        VERBOSE
    }

    public string bundleVersion;
    public string bundleIdentifier;
    public bool dryRun;
    public DebugMode logLevel = DebugMode.WARNING;

    private string userId;
    private bool inSession;

    /// <summary>Kept on the tracker and sent with every later hit (printed once, here).</summary>
    public void SetOnTracker(Field fieldName, object value)
    {
        string text = value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
        Console.WriteLine("[GoogleAnalytics] set " + fieldName + " = " + text);
    }

    public void SetUserIDOverride(string userID)
    {
        userId = userID;
        Console.WriteLine("[GoogleAnalytics] user id = " + userID);
    }

    public void LogScreen(string title)
    {
        Hit("screen", "name=" + title);
    }

    public void LogEvent(EventHitBuilder builder)
    {
        Hit("event", "category=" + builder.category + " action=" + builder.action);
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Hit("event", "category=" + eventCategory + " action=" + eventAction + " label=" + eventLabel + " value=" + value);
    }

    public void LogTiming(TimingHitBuilder builder)
    {
        Hit("timing", "category=" + builder.category + " name=" + builder.name + " interval=" + builder.interval);
    }

    public void LogSocial(SocialHitBuilder builder)
    {
        Hit("social", "network=" + builder.network + " action=" + builder.action + " target=" + builder.target);
    }

    public void LogTransaction(TransactionHitBuilder builder)
    {
        Hit("transaction", "id=" + builder.transactionID + " affiliation=" + builder.affiliation
            + " revenue=" + builder.revenue.ToString(CultureInfo.InvariantCulture) + " currency=" + builder.currencyCode);
    }

    public void LogItem(string transID, string name, string sku, string category, double price, long quantity, string currencyCode)
    {
        Hit("item", "transaction=" + transID + " name=" + name + " sku=" + sku + " category=" + category
            + " price=" + price.ToString(CultureInfo.InvariantCulture) + " quantity=" + quantity + " currency=" + currencyCode);
    }

    public void LogException(string exceptionDescription, bool isFatal)
    {
        Hit("exception", "fatal=" + isFatal + " description=" + exceptionDescription);
    }

    /// <summary>Hits are printed as they are logged, so there is nothing left to send.</summary>
    public void DispatchHits()
    {
    }

    /// <summary>The next hit starts a new session.</summary>
    public void StopSession()
    {
        if (inSession) Console.WriteLine("[GoogleAnalytics] session end");
        inSession = false;
    }

    private void Hit(string type, string parameters)
    {
        if (!inSession)
        {
            inSession = true;
            Console.WriteLine("[GoogleAnalytics] session start (" + bundleIdentifier + " " + bundleVersion + ")");
        }
        Console.WriteLine("[GoogleAnalytics] " + type + " " + parameters + (userId != null ? " uid=" + userId : string.Empty)
            + (dryRun ? " (dry run, not sent)" : string.Empty));
    }
}
