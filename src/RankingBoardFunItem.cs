/*
 * Handles one selectable function button on a ranking board; the static ClickTarget holds the last
 * clicked button across all items. OnBtnClicked records the click and runs btnCallBack only when
 * this item is not already active. ChangeBtnStatus, called on each item, brightens the one whose
 * btn is ClickTarget, dims the others and sets useThisFun to match.
 */
using UnityEngine;
using System;

public class RankingBoardFunItem : MonoBehaviour {

    [SerializeField]
    public GameObject btn;
    [SerializeField]
    public GameObject btnBG;
    [SerializeField]
    public UILabel btnName;

    public GameObject parent;

    /// <summary>
    /// Static, so all instances share one selection.
    /// </summary>
    public static GameObject ClickTarget;
    public Action btnCallBack;

    public bool useThisFun;
    
    string catagory = "RankingBoard";

    void Start () {
        SetupBtn(btn, "Interaction");
    }

    void Update () {
	
	}

    #region Setup
    void SetupBtn(GameObject button, string courseNumber)
    {
            //add button messager & btn number for data record.
        MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(button, catagory, courseNumber);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }
    #endregion

    public void ChangeBtnStatus()
    {
        if (btn != null)
        {
            if (ClickTarget == btn)
            {
                btnBG.GetComponent<UISprite>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                useThisFun = true;
            }
            else
            {
                btnBG.GetComponent<UISprite>().color = new Color(0.443f, 0.423f, 0.349f, 1.0f);
                useThisFun = false;
            }
        }
    }

    public void OnBtnClicked(GameObject src )
    {
        // The selection changes even when the click lock blocks the callback.
        ClickTarget = this.btn;
        if (!Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

            // useThisFun is true for the item already active, so clicking it again does not rerun
            // its callback.
            if (!useThisFun && btnCallBack!=null)
            {
                btnCallBack();
            }
        }
    }
}
