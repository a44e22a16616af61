/*
 * A static facade over platform services, with a private constructor so it is never instantiated.
 * Most iOS, social and store entry points have empty bodies or return 0 or an empty string.
 * OpenURL forwards to Unity's Application.OpenURL, while the version, package, time-zone, language
 * and screen-on queries go through AndroidCommonMethod or a Java class.
 */
using UnityEngine;
using System;
using Game;

public class ServerInterface
{
    private ServerInterface() { }

    public static void Start()
    {
    }

    #region iOS
    public static void RateApp()
    {
    }

    public static void RateOpenDialog(string sTitle, string sText, string sOK, string sLater)
    {
    }

    public static void OpenURL(string strURL)
    {
        Application.OpenURL(strURL);
    }

    public static void PostScore(int iScore)
    {
    }

    /// <summary>
    /// Returning 0 makes IGameCenterIOS.Init skip authentication.
    /// </summary>
    public static int PelvoNoCenterAPIAvailable()
    {
        return 0;
    }

    public static int AuthenticateLocalPlayer()
    {
        return 0;
    }

    public static int AuthenticateLocalPlayerWithFriends()
    {
        return 0;
    }

    public static void InviteFriends()
    {
    }

    public static void ReportAchievementProgress(string strIdentifier, float percent)
    {
    }

    public static void ReportLeaderboardScore(string category, int score)
    {
    }

    public static void ScheduleNotificationNoLogin(string msg_3day, string msg_week)
    {
    }
   
    public static void iCloudSaveGame(string keylist)
    {
    }
    
    public static void iCloudLoadGame()
    {
    }
    #endregion
    
    #region 2014-01-21 facebook登入

    public static void FacebookLogin()
    {
    }

    public static void FacebookPostAchievementToWall(string message)
    {
    }
    #endregion

    public static int TestPlugin()
    {
        return 0;
    }

    public static string Version()
    {
        string ret = "1.0.0";

        // On platforms other than Android the fixed "1.0.0" is returned.
        if (Application.platform == RuntimePlatform.Android) {
            ret = AndroidCommonMethod.GetVersionName();
        }

        return ret;
    }

    public static string Build()
    {
        string ret = string.Empty;

		// Empty on every platform except Android, where it is a fixed number rather than a value
		// read from the device.
		if (Application.platform == RuntimePlatform.Android) {
            ret = 58619.ToString();
        }

        return ret;
    }

    public static string VersionForReward()
    {
        return string.Empty;
    }

    public static void ShowAchievements()
    {
    }
    
    public static void ToggleIdleTimer(bool enable)
    {
        // Calls a static Java method, passing the flag as 1 or 0.
        AndroidJavaClass jcAppUtility = new AndroidJavaClass("com.QualeZa.tools.AppUtility");
        jcAppUtility.CallStatic("KeepScreenOn", enable ? 1 : 0);
    }

    public static void PurchaseItem(string strProductID)
    {

    }

    public static void QueryProduct(string strProductID)
    {

    }

    public static void ReleaseManager()
    {

    }

    public static void MessageBox(string strTitle, string strMessage)
    {
    }

    public static void Print(string strMessage)
    {
    }

    public static string GetLocale()
    {
        // Returns the same fixed string that GetLanguage uses when no rule matches.
        return "xx_XX";
    }

    public static string GetLanguage()
    {
        string ret = "xx_XX";

        // Both codes are lowercased before they are compared. For example, "zh" with "TW" or "HK"
        // gives "CHT", and "zh" with "CN" gives "CHS". Language "ko" or "kr" gives "KO" whatever
        // the country, and anything else keeps "xx_XX".
        string lang_code = AndroidCommonMethod.GetDeviceLanguage();
        lang_code = lang_code.ToLower();

        string country_code = AndroidCommonMethod.GetDeviceCountry();
        country_code = country_code.ToLower();

        Debug.Log("system language = " + lang_code);
        if (lang_code == "zh" && country_code == "cn") {
            ret = "CHS";
        } else if (lang_code == "zh" && (country_code == "tw" || country_code == "hk")) {
            ret = "CHT";
        } else if (lang_code == "ko" || lang_code == "kr") {
            ret = "KO";
        }

        return ret;
    }

#region Dynamic Font Render
    public static bool RenderDynamicFontTexture(int iNativeTextureID, string sText, string sFont, int iFontSize, int iWidth, int iHeight, TextAlignment align)
    {
        // Texture size must be power of 2
        if (Mathf.IsPowerOfTwo(iWidth) == false || Mathf.IsPowerOfTwo(iHeight) == false)
        {
            return false;
        }

        return false;
    }
#endregion

    public static string BundleVersion()
    {
        // Returns the package name from AndroidCommonMethod, not a version number.
        return AndroidCommonMethod.GetPackageName();
    }

    public static string GetLocalTimeZoneId()
    {
		return AndroidCommonMethod.GetLocalTimeZoneID();
	}
}
