/*
 * Lets the player pick a count between minCount and maxCount with minus, plus and max buttons, and
 * shows a tip when a step would leave that range. Update copies chooseCount to the linked message
 * box and to the label every frame, so callers can read or set chooseCount directly. Each button
 * first checks the shared IsClickBtn flag, then sets it and starts the click cooldown; presses
 * while the flag is set are ignored.
 */
using UnityEngine;

public class itemChooseCount : MonoBehaviour
{
    public UIButton minusBtn;
    public UIButton PlusBtn;
    public UIButton maxBtn;
    public UILabel currentCount;
    public UILabel ChooseCount;
    public UILabel cardName;

    public int maxCount;
    public int minCount = 1;
    public int chooseCount;

    public UIMessageBox uiMessageBox;
    private AllTip NoTip;

    // Use this for initialization
    void Start()
    {
        // Handlers are added once in Start, so the button fields must be assigned by then.
        EventDelegate.Add(minusBtn.onClick, Minus);
        EventDelegate.Add(PlusBtn.onClick, Plus);
        EventDelegate.Add(maxBtn.onClick, Max);
    }

    // Update is called once per frame
    void Update()
    {
        if (uiMessageBox != null)
        {
            uiMessageBox.chooseCount = this.chooseCount;
        }
        ChooseCount.text = "" + chooseCount;
    }

    void Plus()
    {
        if (Game.GameApp.Instance.SelfData.IsClickBtn == false)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

            if (chooseCount < maxCount)
            {
                chooseCount++;
            }
            else
            {
                // Any earlier tip is destroyed first, so only one shows at a time.
                if (NoTip != null)
                {
                    Destroy(NoTip.gameObject);
                }

                // The tip prefab is loaded and attached under this object on every call, drawn at
                // panel depth 50 at a fixed offset.
                NoTip = NGUITools.AddChild(this.gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject).GetComponent<AllTip>();
                NoTip.ShowTip(CommonData.Instance.TranslatedString(5090023));
                NoTip.gameObject.GetComponent<UIPanel>().depth = 50;
                NoTip.transform.localPosition = new Vector3(0, -61, 0);
            }
        }
    }

    void Minus()
    {
        if (Game.GameApp.Instance.SelfData.IsClickBtn == false)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

            // With the default minCount of 1, a count of 1 cannot go lower and shows the tip
            // instead.
            if (chooseCount > minCount)
            {
                chooseCount--;
            }
            else
            {
                if (NoTip != null)
                {
                    Destroy(NoTip.gameObject);
                }

                NoTip = NGUITools.AddChild(this.gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject).GetComponent<AllTip>();
                NoTip.ShowTip(CommonData.Instance.TranslatedString(5090022));
                NoTip.gameObject.GetComponent<UIPanel>().depth = 50;
                NoTip.transform.localPosition = new Vector3(0, -61, 0);
            }
        }
    }

    void Max()
    {
        if (Game.GameApp.Instance.SelfData.IsClickBtn == false)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();

            // Max jumps to maxCount only from inside [minCount, maxCount). For example, with min 1
            // and max 5, a count of 3 becomes 5, while a count of 5 shows the tip.
            if (chooseCount < maxCount && chooseCount >= minCount)
            {
                chooseCount = maxCount;
            }
            else
            {
                if (NoTip != null)
                {
                    Destroy(NoTip.gameObject);
                }

                NoTip = NGUITools.AddChild(this.gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject).GetComponent<AllTip>();
                NoTip.ShowTip(CommonData.Instance.TranslatedString(5090023));
                NoTip.gameObject.GetComponent<UIPanel>().depth = 50;
                NoTip.transform.localPosition = new Vector3(0, -61, 0);
            }
        }
    }
}
