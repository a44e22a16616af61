using UnityEngine;
using System;
using System.Globalization;

/// <summary>
/// Device queries answered by the Android activity through JNI. Off Android (or when the Java side
/// gives nothing back) the answers come from this machine's own culture and clock settings.
/// </summary>
public static class AndroidCommonMethod
{
    private const string UnityPlayerClass = "com.unity3d.player.UnityPlayer";

    private static AndroidJavaObject _CurrentActivity()
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return null;
        }

        using (AndroidJavaClass player = new AndroidJavaClass(UnityPlayerClass))
        {
            return player.GetStatic<AndroidJavaObject>("currentActivity");
        }
    }

    public static string GetPackageName()
    {
        AndroidJavaObject activity = _CurrentActivity();
        string name = activity != null ? activity.Call<string>("getPackageName") : null;
        return name ?? string.Empty;
    }

    public static string GetVersionName()
    {
        string version = null;
        if (_CurrentActivity() != null)
        {
            // The build's generated BuildConfig carries the version name as a static field.
            using (AndroidJavaClass buildConfig = new AndroidJavaClass(GetPackageName() + ".BuildConfig"))
            {
                version = buildConfig.GetStatic<string>("VERSION_NAME");
            }
        }
        return version ?? string.Empty;
    }

    /// <summary>
    /// Two-letter language code, e.g. "zh" or "ko".
    /// </summary>
    public static string GetDeviceLanguage()
    {
        string lang = null;
        using (AndroidJavaObject locale = _DefaultLocale())
        {
            if (locale != null)
            {
                lang = locale.Call<string>("getLanguage");
            }
        }
        return string.IsNullOrEmpty(lang) ? CultureInfo.CurrentCulture.TwoLetterISOLanguageName : lang;
    }

    /// <summary>
    /// Two-letter country code, e.g. "tw" or "cn"; empty when the machine has no region.
    /// </summary>
    public static string GetDeviceCountry()
    {
        string country = null;
        using (AndroidJavaObject locale = _DefaultLocale())
        {
            if (locale != null)
            {
                country = locale.Call<string>("getCountry");
            }
        }
        if (string.IsNullOrEmpty(country))
        {
            try
            {
                country = RegionInfo.CurrentRegion.TwoLetterISORegionName;
            }
            catch (ArgumentException)
            {
                country = string.Empty;
            }
        }
        return country;
    }

    public static string GetLocalTimeZoneID()
    {
        string id = null;
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass tz = new AndroidJavaClass("java.util.TimeZone"))
            {
                AndroidJavaObject zone = tz.CallStatic<AndroidJavaObject>("getDefault");
                id = zone != null ? zone.Call<string>("getID") : null;
            }
        }
        return string.IsNullOrEmpty(id) ? TimeZoneInfo.Local.Id : id;
    }

    /// <summary>
    /// Opens this game's own store page.
    /// </summary>
    public static void OpenMarket()
    {
        OpenMarket(GetPackageName());
    }

    /// <summary>
    /// Opens the store page of the given package through an ACTION_VIEW intent.
    /// </summary>
    public static void OpenMarket(string packageName)
    {
        AndroidJavaObject activity = _CurrentActivity();
        if (activity == null)
        {
            return;
        }

        using (AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri"))
        {
            AndroidJavaObject uri = uriClass.CallStatic<AndroidJavaObject>("parse", "market://details?id=" + packageName);
            using (AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", "android.intent.action.VIEW", uri))
            {
                activity.Call("startActivity", intent);
            }
        }
    }

    /// <summary>
    /// Asks the activity manager for the device's GLES version ("3.0" and up is GLES 3). Only
    /// Android devices can lack it.
    /// </summary>
    public static bool IsSupportOpenGLES3()
    {
        AndroidJavaObject activity = _CurrentActivity();
        if (activity == null)
        {
            return Application.platform != RuntimePlatform.Android;
        }

        AndroidJavaObject am = activity.Call<AndroidJavaObject>("getSystemService", "activity");
        AndroidJavaObject config = am != null ? am.Call<AndroidJavaObject>("getDeviceConfigurationInfo") : null;
        string glEsVersion = config != null ? config.Call<string>("getGlEsVersion") : null;
        float version;
        return !string.IsNullOrEmpty(glEsVersion)
            && float.TryParse(glEsVersion, NumberStyles.Float, CultureInfo.InvariantCulture, out version)
            && version >= 3.0f;
    }

    private static AndroidJavaObject _DefaultLocale()
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return null;
        }

        using (AndroidJavaClass localeClass = new AndroidJavaClass("java.util.Locale"))
        {
            return localeClass.CallStatic<AndroidJavaObject>("getDefault");
        }
    }
}
