using UnityEngine;

/// <summary>
/// Wraps a GoogleAnalyticsV4 component added at run time; every log call does nothing until
/// Initialize has run.
/// </summary>
public class GoogleAnalyticsMediator : CDaemon<GoogleAnalyticsMediator> 
{
	/// <summary>
	/// The google analytics.
	/// </summary>	
	public GoogleAnalyticsV4 googleAnalytics;
	public bool IsInitialized;

	#region Method
	/// <summary>
	/// Initialize this instance.
	/// </summary>
	public void Initialize()
	{
		// Guards against adding a second GoogleAnalyticsV4 component on repeat calls.
		if (IsInitialized)
			return;

		// If no daemon instance exists yet, nothing is set and IsInitialized stays false, so a
		// later call can try again.
		if (CDaemon<GoogleAnalyticsMediator>.Instance)
		{
			Debug.Log ("GoogleAnalytics Initialize");
			googleAnalytics = CDaemon<GoogleAnalyticsMediator>.Instance.gameObject.AddComponent<GoogleAnalyticsV4>();
			googleAnalytics.androidTrackingCode = "YOUR_GA_TRACKING_CODE";
			googleAnalytics.IOSTrackingCode = string.Empty;
			googleAnalytics.otherTrackingCode = string.Empty;
			googleAnalytics.productName = "AceKungFuGlobal";
			googleAnalytics.bundleIdentifier = ServerInterface.BundleVersion();
			googleAnalytics.bundleVersion = ServerInterface.Version();
			// sessionTimeout is in seconds: 30*60 gives a 30 minute session.
			googleAnalytics.dispatchPeriod = 5;
			googleAnalytics.sampleFrequency = 100;
			googleAnalytics.logLevel = GoogleAnalyticsV4.DebugMode.WARNING;
			googleAnalytics.anonymizeIP = false;
			googleAnalytics.UncaughtExceptionReporting = true;
			googleAnalytics.sendLaunchEvent = true;
			googleAnalytics.dryRun = false;
			googleAnalytics.sessionTimeout = 30*60;
			googleAnalytics.enableAdId = true;
			// All settings must be set before InitializeGA, which reads them.
			googleAnalytics.InitializeGA();
			IsInitialized = true;
		}
	}

	/// <summary>
	/// Logs the screen.
	/// </summary>
	/// <param name="title">Title.</param>
	public void LogScreen(string title)
	{
		// The Unity object test also catches a destroyed component, not only a null reference.
		if (googleAnalytics)
		{
			googleAnalytics.LogScreen(title);
		}
	}

	/// <summary>
	/// Logs the event.
	/// </summary>
	/// <param name="eventCategory">Event category.</param>
	/// <param name="eventAction">Event action.</param>
	/// <param name="eventLabel">Event label.</param>
	/// <param name="value">Value.</param>
	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		if (googleAnalytics)
		{
			googleAnalytics.LogEvent(eventCategory, eventAction, eventLabel, value);
		}
	}

	/// <summary>
	/// Logs the exception.
	/// </summary>
	/// <param name="exceptionDescription">Exception description.</param>
	/// <param name="isFatal">If set to <c>true</c> is fatal.</param>
	public void LogException(string exceptionDescription, bool isFatal)
	{
		if (googleAnalytics)
		{
			googleAnalytics.LogException(exceptionDescription, isFatal);
		}
	}

	/// <summary>
	/// Logs the timing.
	/// </summary>
	/// <param name="timingCategory">Timing category.</param>
	/// <param name="timingInterval">Timing interval.</param>
	/// <param name="timingName">Timing name.</param>
	/// <param name="timingLabel">Timing label.</param>
	public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
	{
		if (googleAnalytics)
		{
			googleAnalytics.LogTiming(timingCategory, timingInterval, timingName, timingLabel);
		}
	}

	/// <summary>
	/// Logs the social.
	/// </summary>
	/// <param name="socialNetwork">Social network.</param>
	/// <param name="socialAction">Social action.</param>
	/// <param name="socialTarget">Social target.</param>
	public void LogSocial(string socialNetwork, string socialAction, string socialTarget)
	{
		if (googleAnalytics)
		{
			// Social network and action are passed to the plugin in the reverse order from this
			// method's own parameters.
			googleAnalytics.LogSocial(socialAction, socialNetwork, socialTarget);
		}
	}

	/// <summary>
	/// Logs the transaction.
	/// </summary>
	/// <param name="transID">Trans I.</param>
	/// <param name="affiliation">Affiliation.</param>
	/// <param name="revenue">Revenue.</param>
	/// <param name="tax">Tax.</param>
	/// <param name="shipping">Shipping.</param>
	public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping)
	{
		if (googleAnalytics)
		{
			googleAnalytics.LogTransaction(transID, affiliation, revenue, tax, shipping);
		}
	}

	/// <summary>
	/// Logs the transaction.
	/// </summary>
	/// <param name="transID">Trans I.</param>
	/// <param name="affiliation">Affiliation.</param>
	/// <param name="revenue">Revenue.</param>
	/// <param name="tax">Tax.</param>
	/// <param name="shipping">Shipping.</param>
	/// <param name="currencyCode">Currency code.</param>
	public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping, string currencyCode)
	{
		if (googleAnalytics)
		{
			googleAnalytics.LogTransaction(transID, affiliation, revenue, tax, shipping, currencyCode);
		}
	}

	/// <summary>
	/// Logs the item.
	/// </summary>
	/// <param name="transID">Trans I.</param>
	/// <param name="name">Name.</param>
	/// <param name="SKU">SK.</param>
	/// <param name="category">Category.</param>
	/// <param name="price">Price.</param>
	/// <param name="quantity">Quantity.</param>
	public void LogItem(string transID, string name, string SKU, string category, double price, long quantity)
	{
		if (googleAnalytics)
		{
			googleAnalytics.LogItem(transID, name, SKU, category, price, quantity);
		}
	}

	/// <summary>
	/// Logs the item.
	/// </summary>
	/// <param name="transID">Trans I.</param>
	/// <param name="name">Name.</param>
	/// <param name="SKU">SK.</param>
	/// <param name="category">Category.</param>
	/// <param name="price">Price.</param>
	/// <param name="quantity">Quantity.</param>
	/// <param name="currencyCode">Currency code.</param>
	public void LogItem(string transID, string name, string SKU, string category, double price, long quantity, string currencyCode)
	{
		if (googleAnalytics)
		{
			googleAnalytics.LogItem(transID, name, SKU, category, price, quantity, currencyCode);
		}
	}
	#endregion
	
}
