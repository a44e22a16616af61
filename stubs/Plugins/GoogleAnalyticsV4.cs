// Stands in for the Google Analytics plugin (GoogleAnalyticsV4): keeps its settings and drops every hit, as nothing is sent from here.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public enum DebugMode
    {
        ERROR,
        WARNING,
        INFO,
        VERBOSE,
    }

    public string androidTrackingCode;
    public string IOSTrackingCode;
    public string otherTrackingCode;
    public string productName;
    public string bundleIdentifier;
    public string bundleVersion;
    public int dispatchPeriod;
    public int sampleFrequency;
    public DebugMode logLevel;
    public bool anonymizeIP;
    public bool UncaughtExceptionReporting;
    public bool sendLaunchEvent;
    public bool dryRun;
    public long sessionTimeout;
    public bool enableAdId;

    bool m_Initialized;

    /// <summary>
    /// Only marks the stub as initialized; the plugin's InitializeGA builds the platform tracker
    /// from these settings, and nothing here reads the tracking codes.
    /// </summary>
    public void InitializeGA()
    {
        m_Initialized = true;
        Hit("initialized for " + productName);
    }

    public void LogScreen(string title)
    {
        Hit("screen " + title);
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Hit("event " + eventCategory + "/" + eventAction + "/" + eventLabel + " " + value);
    }

    public void LogException(string exceptionDescription, bool isFatal)
    {
        Hit("exception " + exceptionDescription + (isFatal ? " (fatal)" : ""));
    }

    public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
    {
        Hit("timing " + timingCategory + "/" + timingName + "/" + timingLabel + " " + timingInterval);
    }

    public void LogSocial(string socialNetwork, string socialAction, string socialTarget)
    {
        Hit("social " + socialNetwork + "/" + socialAction + "/" + socialTarget);
    }

    public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping)
    {
        LogTransaction(transID, affiliation, revenue, tax, shipping, null);
    }

    /// <summary>
    /// The affiliation, tax and shipping are ignored here; the plugin sends them with the
    /// transaction hit.
    /// </summary>
    public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping, string currencyCode)
    {
        Hit("transaction " + transID + " " + revenue + " " + currencyCode);
    }

    public void LogItem(string transID, string name, string SKU, string category, double price, long quantity)
    {
        LogItem(transID, name, SKU, category, price, quantity, null);
    }

    public void LogItem(string transID, string name, string SKU, string category, double price, long quantity, string currencyCode)
    {
        Hit("item " + transID + " " + SKU + " x" + quantity);
    }

    // A hit is only written to the log at VERBOSE level; with dry run or before InitializeGA it is not even that.
    void Hit(string text)
    {
        if (m_Initialized && !dryRun && logLevel == DebugMode.VERBOSE)
            Debug.Log("GA (not sent): " + text);
    }
}
