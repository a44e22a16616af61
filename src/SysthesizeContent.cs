/*
 * Header for the synthesize page. CreateContent sets the title, the SilverCoin amount and the back
 * label, and wires the back button; ReDate refreshes the amount. OnBack works only while IsFinish
 * is true: it shrinks the object to zero over 0.2 seconds, then Finish runs OnPageBack and
 * destroys the object.
 */
using UnityEngine;
using Game;
public class SysthesizeContent : MonoBehaviour {
    public UILabel titleName;
    public UILabel nowMoney;
    public UILabel backLabel;
    public GameObject backBtn;
    public bool IsFinish;
    public delegate void CallBackDelegate();
    public CallBackDelegate OnPageBack;

    public void CreateContent()
    {
        titleName.text = CommonData.Instance.TranslatedString(5040243);
        nowMoney.text = GameApp.Instance.SelfData.SilverCoin.ToString();
        backLabel.text = CommonData.Instance.TranslatedString(5001312);
        UIButton btnReturn = backBtn.GetComponent<UIButton>();
        // Clearing first keeps repeated CreateContent calls from stacking back handlers.
        btnReturn.onClick.Clear();
        EventDelegate.Add(btnReturn.onClick, OnBack);

    }


    public void ReDate()
    {
        nowMoney.text = GameApp.Instance.SelfData.SilverCoin.ToString();
    }
    void OnBack()
    {
        // While IsFinish is false, a back press does nothing.
        if (IsFinish == true)
        {
            TweenScale.Begin(this.gameObject, 0.2f, new Vector3(0.0f, 0.0f, 0.0f));
            // TweenScale.Begin puts the tween component on this object, so GetComponent finds it;
            // clearing removes handlers from earlier back presses.
            TweenScale decayTween = this.GetComponent<TweenScale>();
            decayTween.onFinished.Clear();
            EventDelegate.Add(decayTween.onFinished, Finish);
        }
    }
    private void Finish()
    {
        if (OnPageBack != null)
        {
            OnPageBack();
        }
        UnityEngine.Object.Destroy(this.gameObject);
    }



    void Start()
    {


    }


    void Update()
    {

    }
}
