/*
 * Pop-up box with a title, a grid and a close button, created by Show from a prefab under a
 * parent. A single TweenScale drives both opening and closing. Every call rebinds ts.onFinished
 * with Set, which replaces the previous handler. MsgBoxTweenScale runs MsgBoxTweenScaleCallBack
 * when the tween ends, while the close button reverses the tween and then runs the close callback
 * and destroys the box.
 */
using UnityEngine;

public class UIDragMsgBox : MonoBehaviour
{
    public UILabel Title;
    public UIGrid uiGrid;
    public UIButton CloseBtn;

    public TweenScale ts;
    public GameObject Blur;

    private EventDelegate.Callback CloseBtnCallBack;
    public EventDelegate.Callback MsgBoxTweenScaleCallBack;
    private EventDelegate.Callback OntsFinishCB;

    public static UIDragMsgBox Show(GameObject parent, string title, EventDelegate.Callback cb = null)
    {

        // Init runs before the title is set, so the close handler is bound as soon as the box
        // exists.
        UIDragMsgBox mbinfo = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/UIDragMsgBox") as GameObject).GetComponent<UIDragMsgBox>();
        mbinfo.Init(cb);
        mbinfo.Title.text = title;
        return mbinfo;

    }

    public void Init(EventDelegate.Callback cb = null)
    {
        CloseBtnCallBack = cb;
        EventDelegate.Add(CloseBtn.onClick, CloseMsgBox);
    }

    public void MsgBoxTweenScale(bool b)
    {
        OntsFinishCB = new EventDelegate.Callback(OnMsgTSCB);
        // Because Set replaces the handler, whichever of this method or CloseMsgBox ran last
        // decides what happens when the tween ends.
        EventDelegate.Set(ts.onFinished, OntsFinishCB);
        if (b == true)
        {
            ts.PlayForward();
        }
        else
        {
            ts.PlayReverse();
        }
    }

    private void CloseMsgBox()
    {
        OntsFinishCB = new EventDelegate.Callback(SelfDestory);
        EventDelegate.Set(ts.onFinished, OntsFinishCB);
        ts.PlayReverse();
    }

    private void SelfDestory()
    {
        // The caller's callback runs before the box is destroyed.
        if (CloseBtnCallBack != null)
            CloseBtnCallBack();
        Destroy(gameObject);
    }

    private void OnMsgTSCB()
    {
        if (MsgBoxTweenScaleCallBack != null)
            MsgBoxTweenScaleCallBack();
        OntsFinishCB = null;
    }

}
