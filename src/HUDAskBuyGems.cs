/*
 * A dialogue asking whether to buy gems. Awake caches the labels, binds Escape to the cancel
 * button's parent and moves the dialogue under the HUD camera. Start fills in the translated
 * texts. OnBuy closes the fight-continue panel and opens the gem store in combat mode. OnCancel
 * opens the continue-game HUD. Both play a sound and then destroy this dialogue.
 */
using UnityEngine;

public class HUDAskBuyGems : MonoBehaviour
{
	
    public GameObject Text;
    public GameObject BuyText; // 购买按钮
    public GameObject CancelText;  // 取消按钮
    public GameObject Title;

    private UILabel _pText;
    private UILabel _pBuyText;
    private UILabel _pCancelText;
    private UILabel _pTitle;

    void Awake()
	{
        _pText = Text.GetComponent<UILabel>();
        _pBuyText = BuyText.GetComponent<UILabel>();
        _pCancelText = CancelText.GetComponent<UILabel>();
        _pTitle = Title.GetComponent<UILabel>();

        // 绑定ESC键，ESC键触发点击取消按钮
        KeyBindButton keyBind = CancelText.transform.parent.gameObject.AddComponent<KeyBindButton>();
        keyBind.Initialize(gameObject, KeyCode.Escape);


        GameObject hudCamera = GameObject.Find("HUDCamera");
        if (hudCamera)
        {
            // The dialogue is anchored to the HUD camera, reset to unit scale and placed at z = -8
            // under it; if no HUD camera is found it stays where it is.
            gameObject.GetComponent<UIAnchor>().uiCamera = hudCamera.camera;
            gameObject.transform.parent = hudCamera.transform;
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.localPosition = new Vector3(0f, 0f, -8f);
        }
    }
    void OnDestroy()
    {
        _pText = null;
        _pBuyText = null;
        _pCancelText = null;
        MRelease.ClearAllObjectPoint(this);
    }

    // Use this for initialization
    void Start()
    {
        // Texts come from the translation table by ID.
        _pText.text = CommonData.Instance.TranslatedString(5001111);
        _pBuyText.text = CommonData.Instance.TranslatedString(8000001);
        _pCancelText.text = CommonData.Instance.TranslatedString(5000661);
        _pTitle.text = CommonData.Instance.TranslatedString(5000031);
    }

    void OnBuy()
    {
		GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_agree",Vector3.zero);

		// The continue screen is found by its clone name; if it is absent, only this dialogue
		// closes.
		GameObject obj = GameObject.Find("FightingContinue(Clone)");
        if (obj != null)
        {
            // 关闭原来的继续挑战界面
            obj.GetComponent<FightingContinue>().Panel.SetActive(false);

            // 打开宝石界面
            StoreCoinSelectPage storeCoinSelectPage = UIMain.Instance.PageManager.PushPage("StoreCoinSelectPage").GetComponent<StoreCoinSelectPage>();
            storeCoinSelectPage.type = StoreCoinSelectPage.Type.Combat;
        }
        
        Destroy(gameObject);
    }

    void OnCancel()
    {
		GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_cancel",Vector3.zero);

        // The continue-game HUD is created from its prefab, renamed, and given its quit text
        // before this dialogue is destroyed.
        GameObject go = Instantiate(Resources.Load("UILocal/HUD/HUD_ContinueGame")) as GameObject;
        go.name = "HUD_ContinueGame";
        HUDContinueGame hud_quit = go.GetComponent<HUDContinueGame>();
        hud_quit.QuitText.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5000023);

        Destroy(gameObject);
    }
}
