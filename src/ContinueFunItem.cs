/*
 * Wires one button so that a click, once past a shared click gate, tells the FightingContinue on
 * parent to go to a fun type, while SetLock shows or hides the lock overlay. Start registers the
 * click handler, the sound and the double-click guard on btn, so clicks reach OnBtnClicked only
 * after Start has run.
 */
using UnityEngine;

using Game;
public class ContinueFunItem : MonoBehaviour {

    public GameObject parent;
    public UILabel info;
    public GameObject btn;
    public ContinueFunType funType;
    public UITexture BG;

    public GameObject Lock;
    public GameObject LockBG;
    
    void Start()
    {
        SetupBtn(btn, "ContinueFun");

    }

  
    void Update()
    {

    }


    /// <summary>
    /// Toggles both lock objects together; neither is null-checked, so both must be assigned.
    /// </summary>
    public void SetLock(bool locked)
    { 
        Lock.SetActive(locked);
        LockBG.SetActive(locked);
    }


    private string catagory = "ContinueFunItem";
    
    private void SetupBtn(GameObject button, string courseName)
    {
        MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton(button, catagory, courseName);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(button);
    }
    public void OnBtnClicked(GameObject src)
    {
        // IsClickBtn is a global gate in SelfData. The first click sets it and a delayed call
        // clears it 0.6 seconds later, so every other click in that window is dropped.
        if (GameApp.Instance.SelfData.IsClickBtn == false)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            CDaemon.DelayCall(0.6f, () =>
            {
                GameApp.Instance.SelfData.IsClickBtn = false;
            });

            if (src == btn)
            {
                Debug.Log("btn");
                Debug.Log("info:" + btn.GetComponent<ContinueFunItem>().info.text.ToString());     
				Debug.Log("type:" + btn.GetComponent<ContinueFunItem>().funType.ToString());
                   
                if (parent != null)
                {
                    parent.GetComponent<FightingContinue>().GoToFun(btn.GetComponent<ContinueFunItem>().funType);
                }
          
               
            }
        }
    }
}
