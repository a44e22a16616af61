/// <summary>
/// Passes player, session and event data to ISGPlugin.Instance. AFLogin and AfTrackEvent send named
/// events with a values string, where "{}" means no values. Init reads the player's identity and
/// server from GameApp's SelfData and LoginPage, area details from PlayerPrefs and the language
/// from CommonData. It hands each to the plugin with a separate Save call, so it depends on login
/// and server selection having filled those sources.
/// </summary>
public class PelvoNoLiteMediator : CDaemon<PelvoNoLiteMediator>
{
    public void AFLogin()
    {
        ISGPlugin.Instance.AfTrackEvent("af_login", "{}");
    }

    public void AfInitial()
    {
        ISGPlugin.Instance.AfInitial();
    }

    public void AfTrackEvent(string eventName, string values)
    {
        ISGPlugin.Instance.AfTrackEvent(eventName, values);
    }

    public void Init()
    {
        string gameVersion = ServerInterface.Version();
        string clientId = "YOUR_CLIENT_ID";
        string loginUid = LoginPage.portalAccountId.ToString();
        string gameUid = Game.GameApp.Instance.SelfData.AccountID;
        string nickname = Game.GameApp.Instance.SelfData.Name;
        // PlayerPrefs.GetString returns an empty string for a missing key, so an unset area is
        // saved as empty.
        string areaId = UnityEngine.PlayerPrefs.GetString("AreaID");
        string areaName = UnityEngine.PlayerPrefs.GetString("AreaName");
        string serverId = Game.GameApp.Instance.SelfData.ServerID.ToString();
        // Needs a serverList entry under the player's ServerID.
        string serverName = LoginPage.serverList[Game.GameApp.Instance.SelfData.ServerID].name;
        // Language 0 maps to zh_TW, CN to zh_CN, and EN or any other value to en_US.
        string localize = (CommonData.lang == 0 ? "zh_TW" : (CommonData.lang == CommonData.Lang.CN ? "zh_CN" : (CommonData.lang == CommonData.Lang.EN ? "en_US" : "en_US")));
        string loginPlatform = "googleplaygames";

        ISGPlugin.Instance.SaveGameVersion(gameVersion);
        ISGPlugin.Instance.SaveClientId(clientId);
        ISGPlugin.Instance.SaveLoginUid(loginUid);
        ISGPlugin.Instance.SaveGameUid(gameUid);
        ISGPlugin.Instance.SaveNickname(nickname);
        ISGPlugin.Instance.SaveAreaId(areaId);
        ISGPlugin.Instance.SaveAreaName(areaName);
        ISGPlugin.Instance.SaveServerId(serverId);
        ISGPlugin.Instance.SaveServerName(serverName);
        ISGPlugin.Instance.SaveLocalize(localize);
        ISGPlugin.Instance.SaveLoginPlatform(loginPlatform);
    }

    public void Logout()
    {
        ISGPlugin.Instance.Logout();
    }

    public void ShowServiceReport()
    {
        ISGPlugin.Instance.ShowServiceReport("http://service.example/faq.html", string.Empty);
    }
}
