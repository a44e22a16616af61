/*
 * Revive prompt that shows the revive cost and the player's gold. On continue, it does one of
 * three things: revives directly through the main controller when there is no BattleInstance,
 * opens the buy-gems prompt when gold is short, or sends a revive purchase and waits for the
 * reply. A successful reply runs RunRevive, increments the static ReviveCount, fires onRevie and
 * closes the prompt. A failed reply shows HUDFailed, whose callback calls Visible to bring this
 * prompt back.
 */
using UnityEngine;

public class HUDContinueGame : MonoBehaviour
{
    public GameObject Gems;
    public GameObject Cost;
    public GameObject Text;
    public GameObject ContinueText;
    public GameObject QuitText;

    UILabel _pText;
    UILabel _pContinueText;
    UILabel _pQuitText;

    HUDFailed _pHUDFailed;

    private int showNumber=1;
    private int nextShowNumber=1;
    /// <summary>
    /// Static, so it persists across prompts; it is raised only by a successful purchase reply.
    /// </summary>
    public static int ReviveCount = 1;

    /// <summary>
    /// 重试的代理
    /// </summary>
    public delegate void callback();
    /// <summary>
    /// Invoked after a revive purchase succeeds.
    /// </summary>
    public callback onRevie;
    public callback onQuit;

    void Awake ()
    {
        _pText = Text.GetComponent<UILabel> ();
        _pContinueText = ContinueText.GetComponent<UILabel> ();
        _pQuitText = QuitText.GetComponent<UILabel> ();

        //add key event
        KeyBindEmpty k = QuitText.transform.parent.gameObject.AddComponent<KeyBindEmpty>();
        // Escape is bound through a KeyBindEmpty added to the quit label's parent, initialized
        // with this object.
        k.Initialize(gameObject, KeyCode.Escape);

        //anchor widget to HUDCamera
        GameObject hudCamera = GameObject.Find("HUDCamera");
        // Reparents under HUDCamera at z -8 only when that camera exists.
        if (hudCamera)
        {
            gameObject.GetComponent<UIAnchor>().uiCamera = hudCamera.camera;
            gameObject.transform.parent = hudCamera.transform;
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.localPosition = new Vector3(0, 0, -8);
        }
    }

    private void OnDestroy()
    {
        _pText = null;
        _pContinueText = null;
        _pQuitText = null;
        _pHUDFailed = null;
        MRelease.ClearAllObjectPoint(this);
    }

	// Use this for initialization
	void Start ()
	{
        Visible ();
	}

    /// <summary>
    /// Takes a bool so it can be assigned to HUDFailed.Callback.
    /// </summary>
    private void Visible(bool result=true)
    {
        gameObject.SetActive(true);
        var stringIndex = (int)GameSettings.Instance.ReviveFee[0];
        Debug.Log("getStrId:"+stringIndex);
        // Cost columns are capped at 10. ReviveCount 3 reads columns 3 and 4; ReviveCount 12 reads
        // column 10 for both prices.
        if (ReviveCount >= 10)
        {
            showNumber = 10;
            nextShowNumber = 10;
        }
        else
        {
            showNumber = ReviveCount;
            nextShowNumber = ReviveCount + 1;
        }
        // Format arguments: {0} current count, {1} current cost, {2} gold, {3} next count, {4}
        // next cost. The row comes from ReviveFee[1], and the format string id comes from
        // ReviveFee[0].
        _pText.text = string.Format(MainUIGeneral.FormatString(stringIndex), ReviveCount, CommonData.Instance.MoreNumTable.Data[(int)GameSettings.Instance.ReviveFee[1]][showNumber], Game.GameApp.Instance.SelfData.GoldCoin, ReviveCount + 1, CommonData.Instance.MoreNumTable.Data[(int)GameSettings.Instance.ReviveFee[1]][nextShowNumber]);

        _pContinueText.text = CommonData.Instance.TranslatedString(5001102);
    }

    void OnContinue()
    {
        GameObject goMainController = GameObject.FindGameObjectWithTag ("main_control");
        // Without a BattleInstance, the revive is run without any charge.
        if( goMainController && goMainController.GetComponent<TELRIRELMainController>().BattleInstance == null)
        {
            goMainController.SendMessage("RunRevive", SendMessageOptions.RequireReceiver);
            Destroy (gameObject);
        }
        //check if player has enough Gems
        else if (Game.GameApp.Instance.SelfData.GoldCoin < CommonData.Instance.MoreNumTable.Data[(int)GameSettings.Instance.ReviveFee[1]][showNumber])  
        {
            GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_agree", Vector3.zero);
            GameObject go = Instantiate(Resources.Load("UILocal/HUD/HUD_AskBuyGems")) as GameObject;
            go.name = "HUD_AskBuyGems";
            go.transform.localPosition = new Vector3(0, 0, -50);
            Destroy(gameObject);
        }
        else
        {
            Revive();
        }
    }

    void OnQuit()
    {
        GameSoundManager.Instance.PlayOneShot("Sound/UI/UI_cancel",Vector3.zero);
        if(onQuit != null)
        {
            onQuit();
        }
        Destroy(gameObject);
    }

    void Revive()
    {
        // The listener is set before the request so the reply reaches _OnRecvRevive. The prompt is
        // hidden rather than destroyed, so a failure can show it again.
        Game.GameApp.Instance.MsgHandler.Listener.OnPurchaseProduct = _OnRecvRevive;
        Game.GameApp.Instance.MsgHandler.PurchaseProduct(Game.ProductType.Revive);

        gameObject.SetActive(false);
    }

    void _OnRecvRevive(WebMsg msg)
    {
        Game.PurchaseProductMsg s2c = (Game.PurchaseProductMsg)msg;
        if (s2c.m_Result == Game.PurchaseProductResult.OK)
        {
            GameObject goMainController = GameObject.FindGameObjectWithTag("main_control");
            if (goMainController)
            {
                goMainController.SendMessage("RunRevive", SendMessageOptions.RequireReceiver);
            }

            // Incremented only on an OK result.
            ReviveCount++;
            if (null != onRevie)
            {
                onRevie();
            }

            MessageHandler myMsg = Game.GameApp.Instance.MsgHandler;
            myMsg.sendResponse();
            Destroy(gameObject);
        }
        else
        {
            GameObject hudCamera = GameObject.Find("HUDCamera");
            if (hudCamera)
            {
                // If HUDCamera is missing, nothing re-shows the hidden prompt.
                _pHUDFailed = HUDFailed.Show(hudCamera, new Vector3(0, 100, 0));
                _pHUDFailed.Callback = Visible;
            }
        }
    }
}
