/*
 * Purchase-failed popup. Show instantiates the HUD_Failed prefab under the given parent; Awake
 * sets z -8 during that instantiation, after which Show overwrites the position. Start fills the
 * message and button text. A click invokes Callback(true) and then destroys the popup.
 */
using UnityEngine;
using System;

public class HUDFailed : MonoBehaviour
{
    public GameObject Text;
    public GameObject OKBtn;

    UILabel _pText;
    UILabel _pOKBtnText;

    public Action<bool> Callback;

    public static HUDFailed Show(GameObject parent, Vector3 localPosition)
    {
        HUDFailed failed = NGUITools.AddChild(parent, Resources.Load("UILocal/HUD/HUD_Failed") as GameObject).GetComponent<HUDFailed>();
        failed.transform.localPosition = localPosition;
        return failed;
    }

    void Awake()
    {
        _pText = Text.GetComponent<UILabel>();
        _pOKBtnText = OKBtn.GetComponent<UILabel>();
        gameObject.transform.localPosition = new Vector3(0,0,-8);
    }

    private void OnDestroy()
    {
        _pText = null;
        _pOKBtnText = null;
        MRelease.ClearAllObjectPoint(this);
    }

    // Use this for initialization
    void Start()
    {
        _pText.text = CommonData.Instance.TranslatedString(5001121);
        _pOKBtnText.text = CommonData.Instance.TranslatedString(5001122);
    }

    void OnButtonClick()
    {
        if (null != Callback)
        {
            Callback(true);
        }
        Destroy(gameObject);
    }
}
