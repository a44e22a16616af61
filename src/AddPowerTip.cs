/*
 * Shows a floating tip for a gain in power. Show creates the tip prefab under a parent, fills in
 * the name and the starting value, and calls PlayTipAni. PlayAni first builds one hidden digit
 * object per decimal digit of the final total. It then starts a count-up that rewrites those digit
 * sprites each step while the tip slides and fades in. After one second the fire particle is
 * hidden and the tip shrinks and fades out, and after another second it destroys itself.
 * PlayTipAni creates NumberList, so it must run before TextToSprite or UpDataNumber.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 添加战力
/// </summary>
public class AddPowerTip : MonoBehaviour
{ 
    public UILabel CharName;   
    public UILabel AddPowerLabel;
    public TweenPosition tp;
    public TweenAlpha ta;
    public TweenScale ts;
    public GameObject FireParticle;
    public int PowerValue;
    public int PrePowerValue;
    public UIGrid grid;
    public GameObject NumberObj;
    private int LaterNumber;
    private List<GameObject> NumberList;
    public UISprite PowerSprite;
    private string[] SpriteName = { "kf_n1_t020_0", "kf_n1_t020_1", "kf_n1_t020_2", "kf_n1_t020_3", "kf_n1_t020_4", "kf_n1_t020_5", "kf_n1_t020_6", "kf_n1_t020_7", "kf_n1_t020_8", "kf_n1_t020_9" };

    /// <summary>
    /// 显示战力，角色名称，战力id
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="name"></param>
    /// <param name="powerValue"></param>
    public static void Show(GameObject parent,string name,int powerValue,int prePowerValue=0)
    {
        // A zero or negative gain creates nothing.
        if (powerValue <= 0)
        {
            return;
        }
        AddPowerTip tip = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/AddPowerTip") as GameObject).GetComponent<AddPowerTip>();
        tip.CharName.text = name;
        tip.PowerValue = powerValue;
        tip.PrePowerValue = prePowerValue;
        // The label starts at the previous value, and RandomShowPower then counts it up to the new
        // total.
        tip.AddPowerLabel.text = prePowerValue.ToString();
        tip.PlayTipAni();
        tip.PowerSprite.atlas = CommonData.Instance.AtlasLanguage("Name");
        tip.PowerSprite.spriteName = "kf_n1_t018";
    }
    /// <summary>
    /// 添加战力
    /// </summary>
    public void PlayTipAni()
    {
        NumberList = new List<GameObject>();
        StartCoroutine(PlayAni());
    }
    /// <summary>
    /// 动画
    /// </summary>
    /// <returns></returns>
    IEnumerator PlayAni()
    {
        // The digit count comes from the final total, for example 95 + 10 = 105 gives three
        // objects, so every intermediate value fits in that many slots.
        TextToSprite(PrePowerValue + PowerValue);
        StartCoroutine(RandomShowPower(0.3f));
        PlayTp(new Vector3(0f, -10f, 0f), Vector3.zero, 0.3f);
        PlayTa(0f, 1f, 0.3f);
        yield return new WaitForSeconds(1f);
        FireParticle.SetActive(false);
        PlayTs(Vector3.one, Vector3.zero, 0.2f);
        PlayTa(1f, 0f, 0.8f);
        yield return new WaitForSeconds(1f);
        Destroy(gameObject);
    }
    /// <summary>
    /// 随机随时间变化的战力
    /// </summary>
    /// <param name="waitingTime">播放时间</param>
    /// <returns></returns>
    IEnumerator RandomShowPower(float waitingTime)
    {
        int rTime = 10;  //播放跳转次数
        // The count starts ten below the gain so that ten steps of one end exactly on PowerValue,
        // for example a gain of 25 shows 16 through 25. A gain under ten starts at 0 and is
        // clamped, so a gain of 4 shows 1 to 4 and then repeats 4.
        int rValue = PowerValue - rTime;
        rValue = rValue < 0 ? 0 : rValue;   //避免播放到最后时，条目数量不对。
        for (int i = 0; i < rTime; i++)
        {
            rValue = rValue + 1;
            rValue = rValue > PowerValue ? PowerValue : rValue;
            AddPowerLabel.text = (PrePowerValue+rValue).ToString();
            UpDataNumber(PrePowerValue + rValue);
            // Each of the ten steps waits waitingTime / 10, which is 0.03 seconds for the 0.3 used
            // here.
            yield return new WaitForSeconds(waitingTime/rTime);
        }
    }
    /// <summary>
    /// 数字转成sprite
    /// </summary>
    /// <param name="power"></param>
    private void TextToSprite(int power)
    {
        //此为算法。。创建obj，直至最后算出只有一位数，再同时走下面的刷新，因为userGirdByChildren下对同级物体用的是每个物体名字
        //从左往右按照大小倒序来的，如果只有第个物体效果但第二个物体还在，实际上显示的也还是2个东西，所以等最后一并刷新显示
        for (int i = 1; i > 0; i--)
        {
            // Incrementing i keeps the loop running while more than one digit remains, so one
            // object is made per digit. For example, 105 goes to 10 and then 1, giving three
            // objects, and a power of 0 still gets one.
            if (power / 10 >= 1)
            {
                GameObject o = NGUITools.AddChild(grid.gameObject, Resources.Load("UILocal/Prefabs/NumberObj") as GameObject);
                NumberList.Add(o);
                o.GetComponent<UISprite>().enabled = false;
                LaterNumber = power / 10;
                power = LaterNumber;
                i++;
            }
            else
            {
                GameObject o = NGUITools.AddChild(grid.gameObject, Resources.Load("UILocal/Prefabs/NumberObj") as GameObject);
                o.GetComponent<UISprite>().enabled = false;
                NumberList.Add(o);
                break;
            }
        }
        grid.repositionNow = true;
    }
    /// <summary>
    /// 刷新战力并转换成数字
    /// </summary>
    private void UpDataNumber(int value)
    {
        // Digits are written from the last entry, the least significant digit, backwards. For
        // example, 123 puts 3, 2 and 1 into indices 2, 1 and 0. The loop stops at the leading
        // digit, so earlier entries keep their previous state.
        for (int i = NumberList.Count - 1; i >= 0; i--)
        {
            if (value / 10 >= 1)
            {
                NumberList[i].GetComponent<UISprite>().enabled = true;          //sprite开关
                NumberList[i].GetComponent<UISprite>().spriteName = SpriteName[value % 10]; //预先取出sprite名字，后面可以用List返回对应顺序sprite-name

                LaterNumber = value / 10;
                value = LaterNumber;
            }
            else
            {
                NumberList[i].GetComponent<UISprite>().enabled = true;
                NumberList[i].GetComponent<UISprite>().spriteName = SpriteName[value % 10];
                break;
            }
        }
    }
    #region 播放动画
    /// <summary>
    /// Each helper rewinds its tween before playing it, so the same tween can run again with new
    /// endpoints.
    /// </summary>
    private void PlayTp(Vector3 f, Vector3 t, float d)
    {
        tp.from = f;
        tp.to = t;
        tp.duration = d;
        tp.ResetToBeginning();
        tp.PlayForward();
    }
    private void PlayTa(float f, float t, float d)
    {
        ta.from = f;
        ta.to = t;
        ta.duration = d;
        ta.ResetToBeginning();
        ta.PlayForward();
    }
    private void PlayTs(Vector3 f, Vector3 t, float d)
    {
        ts.from = f;
        ts.to = t;
        ts.duration = d;
        ts.ResetToBeginning();
        ts.PlayForward();
    }
    #endregion
}
