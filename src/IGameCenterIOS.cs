/*
 * Adapts the IGameCenter base to the platform bridge. Init starts ServerInterface and asks for
 * player authentication only when the game-center check returns a positive value, and the invite
 * and friend-authentication requests pass straight through. The remaining public methods receive
 * callback messages: the authentication ones store the login state, player ID or nickname in
 * inherited fields and call _OnAuthenticate, while the achievement, leaderboard and cloud-save
 * callbacks do nothing.
 */
using UnityEngine;

public class IGameCenterIOS : IGameCenter
{
    void Awake() {
    }

    // Use this for initialization
    void Start()
    {
        Debug.Log("NotificationServices.RegisterForRemoteNotificationTypes");
    }

    public override void Init()
    {
        // ServerInterface.PelvoNoCenterAPIAvailable returns 0, so the authentication call below is
        // not reached.
        ServerInterface.Start();

        // 是否有iOS game center api
        if (ServerInterface.PelvoNoCenterAPIAvailable() > 0)
        {
            // 玩家驗證（要求登入）
            ServerInterface.AuthenticateLocalPlayer();
        }
    }

    /// <summary>
    /// 邀請好友
    /// </summary>
    public override void InviteFriends()
    {
        ServerInterface.InviteFriends();
    }

    public override void AuthenticateLocalPlayerWithFriends()
    {
        ServerInterface.AuthenticateLocalPlayerWithFriends();
    }

    public void ShowMessage(string msg)
    {

    }

    //---------Callback Messages-------------
    public void CBAuthenticate(string state)
    {// iOS 專用
        m_bLoginGameCenter = true;
        _OnAuthenticate();
    }

    public void CBAchievementFailed(string identifier)
    {

    }

    public void CBAchievementSucceeded(string identifier)
    {

    }

    public void CBLeaderboardFailed(string identifier)
    {

    }

    public void CBLeaderboardSucceeded(string identifier)
    {

    }

    public void CBLoadFriendsSucceeded(string identifier)
    {

    }

    public void CBLoadFriendsFalied(string identifier)
    {
        // Only the failure to load friends is passed on, to ServerInterface.MessageBox.
        ServerInterface.MessageBox("LFriend Fail:", identifier);
    }

    public void CBAuthenticatePlayerID(string id)
    {
        // Each authentication callback updates one piece of state and calls _OnAuthenticate, so
        // that shared handler can run up to three times per login.
        m_sPlayerID = id;
        _OnAuthenticate();
    }

    public void CBAuthenticatePlayerNickname(string nickname)
    {
        m_sPlayerName = nickname;
        _OnAuthenticate();
    }

    private void _OnAuthenticate() {
    }

    public void CRateRequestOpenDialog()
    {
        Debug.Log("Rate!!!");
    }

    public void CPNRequestNoLogin()
    {

    }

    // Callbacks from iCloud
    public void CiCloudSaveSuccess()
    {

    }

    public void CiCloudSaveFailed()
    {

    }

    public void CiCloudLoadSuccess(string keylist)
    {// iOS專用

    }

    public void CiCloudLoadFailed()
    {

    }

    private void _OnClickLoadSuccess(bool result)
    {

    }

    public void CiCloudIOSVersionOld()
    {
    }
}
