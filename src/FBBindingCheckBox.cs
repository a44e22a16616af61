/*
 * Runs a popup that offers to link the account signed in through FacebookMediator to the player's
 * game account. Show instantiates the prefab under the top frame's page panel and calls Init,
 * which fills the localized labels, asks the mediator for the user's name and picture (shown by
 * SetFBUserInfo when they arrive) and wires the three buttons. OK sends the register request
 * through Bind, Cancel just closes, and the third button asks the mediator to log in again before
 * closing. Every exit goes through selfDestroy, which plays the scale tween backwards and destroys
 * the object once it finishes.
 */
using UnityEngine;
using Game;

public class FBBindingCheckBox : MonoBehaviour
{
    public UILabel TitleLabel;
    public UILabel InfoLabel;
    public UIButton Btn_OK;
    public UIButton Btn_Cancel;
    public UIButton Btn_Other;
    public UILabel Btn_OKLabel;
    public UILabel Btn_CancelLabel;
    public UILabel Btn_OtherLabel;
    public UITexture FBIcon;
    public UILabel FBName;
    public TweenScale ts;

    public static void Show()
    {
        FBBindingCheckBox box = NGUITools.AddChild(Main.Instance.topFrame.PagePanel.gameObject, Resources.Load("UILocal/Prefabs/FBBindingCheckBox") as GameObject).GetComponent<FBBindingCheckBox>();
        box.Init();
    }

    public void Init()
    {
        TitleLabel.text = CommonData.Instance.TranslatedString(5000031);

        InfoLabel.text = CommonData.Instance.TranslatedString(5069503);
        Btn_OKLabel.text = CommonData.Instance.TranslatedString(5000660);
        Btn_CancelLabel.text = CommonData.Instance.TranslatedString(5000661);
        Btn_OtherLabel.text = CommonData.Instance.TranslatedString(5069504);

        // Plain assignment replaces any earlier OnGetUserInfo handler, and it is set before
        // GetUserInfo so the reply has a handler waiting.
        CDaemon<FacebookMediator>.Instance.OnGetUserInfo = SetFBUserInfo;
        CDaemon<FacebookMediator>.Instance.GetUserInfo();

        EventDelegate.Add(Btn_OK.onClick, Bind);
        EventDelegate.Add(Btn_Cancel.onClick, selfDestroy);
        EventDelegate.Add(Btn_Other.onClick, delegate
        {
            CDaemon<FacebookMediator>.Instance.ReLogin(false);
            selfDestroy();
        });
    }

    private void Bind()
    {
        // The reply handler is installed before the request is sent and replaces any earlier one;
        // on success the player's stored FB id is updated and the mediator's login callback, if
        // set, is told the login succeeded, otherwise a message box offers a Logout button; either
        // way the popup then closes.
        GameApp.Instance.MsgHandler.Listener.OnRegisterFBID = delegate(WebMsg msg)
        {
            RegisterFBID result = msg as RegisterFBID;

            if (result._result)
            {
                GameApp.Instance.SelfData.FBId = CDaemon<FacebookMediator>.Instance.userID;

                if (CDaemon<FacebookMediator>.Instance.OnLoginCallBack != null)
                {
                    CDaemon<FacebookMediator>.Instance.OnLoginCallBack(FacebookMediator.LoginState.success, "Success");
                }
            }
            else
            {
                UIMessageBox.Show(Main.Instance.topFrame.PagePanel,
                   MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5000031)),  //Title
                   MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5069010)),   //Msg
                   MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5069504)),  //Other
                   delegate () { CDaemon<FacebookMediator>.Instance.Logout(); },
                   MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5120364)),  //Cancel
                   delegate () { });
            }

            selfDestroy();
        };
        GameApp.Instance.MsgHandler.RegisterFBID(CDaemon<FacebookMediator>.Instance.userID);
    }

    void SetFBUserInfo()
    {
        FBIcon.mainTexture = CDaemon<FacebookMediator>.Instance.UserIcon;
        FBName.text = CDaemon<FacebookMediator>.Instance.UserName;
    }

    public void selfDestroy()
    {
        ts.PlayReverse();
        EventDelegate.Add(ts.onFinished, delegate()
        {
            Destroy(gameObject);
        });
    }
}
