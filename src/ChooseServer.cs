/*
 * Builds a server-picker popup from LoginPage.serverList. Start groups every server by its group
 * number into the server dictionary and fills the "former server" button for ServerID. It then
 * builds a left scroll list of groups and a right scroll list of the servers in one group.
 * Clicking a group recolors the group items and rebuilds the right list. Clicking a server or the
 * former-server button reports the chosen id through OnCheck, shrinks the popup and destroys it
 * once the tween ends. OnCheck must be set before any click, since both click paths call it
 * without a null check.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ChooseServer : MonoBehaviour
{
    public GameObject FormerServer;
    /// <summary>
    /// Scroll panels whose init spawns the given prefab a given number of times and returns the
    /// spawned items as a list; _serverGroup holds the groups and _serverList holds the servers of
    /// one group.
    /// </summary>
    public ScrollPanel _serverList, _serverGroup;

    /// <summary>
    /// Id of the former server; Start uses it as a key into LoginPage.serverList, so that key must
    /// exist before Start runs.
    /// </summary>
    public int ServerID;
    public UILabel r_TitleLabel;
    public UILabel t_TitleLabel;

    private List<GameObject> ServerGroupObj, ServerListObj;
    private List<object> groupData;
    private List<ServerInfo> listData;
     
    private List<ChannelItem> ServerGroupScript = new List<ChannelItem>();

    public delegate void ServerCheck(int id);
    public ServerCheck OnCheck;

    /// <summary>
    /// Servers keyed by group number, each list in the order LoginPage.serverList enumerated them.
    /// </summary>
    public Dictionary<int, List<ServerInfo>> server = new Dictionary<int,List<ServerInfo>>();

    void Start()
    {
        // Starts almost invisible so that the 0.2-second TweenScale below grows the popup to full
        // size.
        gameObject.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        foreach (var serverInfo in LoginPage.serverList.Values)
        {
            //group the data by server group
            if (!server.ContainsKey(serverInfo.group))
                server[serverInfo.group] = new List<ServerInfo>();
            server[serverInfo.group].Add(serverInfo);
        }
        TweenScale.Begin(gameObject, 0.2f, Vector3.one);

        r_TitleLabel.text = CommonData.Instance.TranslatedLocalString(306);
        t_TitleLabel.text = CommonData.Instance.TranslatedLocalString(307);

        SetupBtn(FormerServer, 1, "formerServer");

        // Shows "id.name", so id 12 named Alpha gives "12.Alpha"; this overwrites the text
        // SetupBtn has just put in the same label.
        FormerServer.transform.FindChild("ServerName").GetComponent<UILabel>().text = LoginPage.serverList[this.ServerID].id + "." + LoginPage.serverList[ServerID].name;
        // A non-empty option text takes priority over the status. Otherwise the status picks both
        // text and color, and any status other than Normal, Low or High leaves the label
        // unchanged.
        if (!string.IsNullOrEmpty(LoginPage.serverList[ServerID].option))
        {
            FormerServer.transform.FindChild("ServerType").GetComponent<UILabel>().text = LoginPage.serverList[ServerID].option;
        }
        else if (LoginPage.serverList[ServerID].status == ServerInfo.Status.Normal)
        {
            FormerServer.transform.FindChild("ServerType").GetComponent<UILabel>().text = CommonData.Instance.TranslatedLocalString(301);
            FormerServer.transform.FindChild("ServerType").GetComponent<UILabel>().color = new Color(0f, 1f, 0f, 1f);
        }
        else if (LoginPage.serverList[ServerID].status == ServerInfo.Status.Low)
        {
            FormerServer.transform.FindChild("ServerType").GetComponent<UILabel>().text = CommonData.Instance.TranslatedLocalString(302);
            FormerServer.transform.FindChild("ServerType").GetComponent<UILabel>().color = new Color(220f / 255f, 150f / 255f, 0f, 1f);
        }
        else if (LoginPage.serverList[ServerID].status == ServerInfo.Status.High)
        {
            FormerServer.transform.FindChild("ServerType").GetComponent<UILabel>().text = CommonData.Instance.TranslatedLocalString(303);
            FormerServer.transform.FindChild("ServerType").GetComponent<UILabel>().color = new Color(1f, 0f, 0f, 1f);
        }
        

        SetLeftView();
        // Group 1 is shown first, so a group keyed 1 must exist in server, or the dictionary
        // lookup in SetRightView throws.
        SetRightView(1);


    }

    

    private void SetLeftView()
    {
        GameObject needSpawn = Resources.Load("UILocal/Prefabs/ChannelItem") as GameObject;
        // One item is spawned per group key.
        ServerGroupObj = _serverGroup.init(server.Keys.Count, needSpawn, UIScrollView.Movement.Vertical, true, true);
        InputServerGroupData();
    }

    private void InputServerGroupData()
    {
        ServerGroupScript.Clear();
        List<int> Keys = server.Keys.ToList();
        for (int i = 0; i < ServerGroupObj.Count; i++)
        {
            var script = ServerGroupObj[i].GetComponent<ChannelItem>();
            // Items are filled in reverse key order: with keys [1, 2, 3], item 0 gets group 3 and
            // item 2 gets group 1.
            script.ServerGroupInfo = Keys[ServerGroupObj.Count - 1 - i];
            ServerGroupScript.Add(script);

            // The sound player and double-click guard are added only when the item has no
            // UIButtonMessage.
            if (ServerGroupObj[i].GetComponent<UIButtonMessage>() == null)
            {
                MainUIGeneral.AddUIButtonSoundPlayer(script.gameObject, MainUIGeneral.SoundAgree);
                MainUIGeneral.AddDoubleClickPreventer(script.gameObject);
            }

            EventDelegate.Add(ServerGroupObj[i].GetComponent<UIButton>().onClick, OnGroupClick);
        }
        // Only the last item gets sprite "kf_n1_p013", the same sprite OnGroupClick gives the
        // clicked group; every other item gets "kf_n1_p014".
        for (int i = 0; i < ServerGroupScript.Count; i++)
        {
            if (i == ServerGroupScript.Count-1)
                ServerGroupScript[ServerGroupScript.Count - 1].ChannelUIButton.normalSprite = "kf_n1_p013";
            else 
                ServerGroupScript[i].ChannelUIButton.normalSprite = "kf_n1_p014";
        }
    }

    private void SetRightView(int ServerGroup)
    {
        // DestroyImmediate removes the previous group's items at once, before init spawns the new
        // ones. On the first call ServerListObj is still null, so nothing is destroyed.
        DestroyNow(ServerListObj);
        GameObject needSpawn = Resources.Load("UILocal/Prefabs/ServerItem") as GameObject;
        ServerListObj = _serverList.init(server[ServerGroup].Count, needSpawn, UIScrollView.Movement.Vertical, true, true);
        InputServerListData(ServerGroup);
    }

    private void InputServerListData(int ServerGroup)
    {
        for (int i = 0; i < server[ServerGroup].Count; i++)
        {
            var script = ServerListObj[i].GetComponent<ServerItem>();
            // Servers are also listed in reverse, so the last server added to the group appears
            // first.
            script.ServerInfo = server[ServerGroup][server[ServerGroup].Count - 1 - i];

            if (ServerListObj[i].GetComponent<UIButtonMessage>() == null)
            {
                MainUIGeneral.AddUIButtonSoundPlayer(script.gameObject, MainUIGeneral.SoundAgree);
                MainUIGeneral.AddDoubleClickPreventer(script.gameObject);
            }

            EventDelegate.Add(ServerListObj[i].GetComponent<UIButton>().onClick, OnListClick);
        }

    }

    private void SetupBtn(GameObject button, int textID, string courseNumber)
    {
        button.transform.FindChild("ServerName").GetComponent<UILabel>().text = CommonData.Instance.TranslatedLocalString(textID);
        MainUIGeneral.AddCourseButton(button, "ChooseServer", courseNumber);
        // Clicks on the button are sent to OnBtnClicked on this object.
        MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    void OnBtnClicked(GameObject src)
    {
        if (src == FormerServer)
        {
            // The id is reported first, then the popup shrinks over 0.2 seconds. DestroyObj is
            // delayed by the same 0.2 seconds so the tween finishes before the object is removed.
            OnCheck(ServerID);
            TweenScale.Begin(this.gameObject, 0.2f, Vector3.zero);
            Invoke("DestroyObj", 0.2f);
        }
    }

    private void OnGroupClick()
    {
        // UIButton.current is the button whose onClick is being raised, which identifies the
        // clicked group item.
        GameObject obj = UIButton.current.gameObject;
        ChannelItem script = obj.GetComponent<ChannelItem>();
        int ServerGroup = script.ServerGroupInfo;
        for (int i = 0; i < ServerGroupScript.Count; i++)
            ServerGroupScript[i].ChannelUIButton.normalSprite = "kf_n1_p014";

        script.ChannelUIButton.normalSprite = "kf_n1_p013";
        SetRightView(ServerGroup);
    }

    private void OnListClick()
    {
        // Reads the id from the ServerInfo assigned in InputServerListData.
        int _ServerID = UIButton.current.gameObject.GetComponent<ServerItem>().ServerInfo.id;
        TweenScale.Begin(this.gameObject, 0.2f, Vector3.zero);
        OnCheck(_ServerID);
        Invoke("DestroyObj", 0.2f);
    }

    void DestroyNow(List<GameObject> Obj)
    {
        // Null or empty lists are skipped.
        if (Obj == null || Obj.Count <= 0)
            return;
        for(int i = 0; i < Obj.Count; i++)
            DestroyImmediate(Obj[i]);
    }

    void DestroyObj()
    {
        Destroy(this.gameObject);
    }
}
