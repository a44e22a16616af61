/*
 * Animates a reward popup in by growing its scale and alpha from zero to one. On close it plays
 * both tweens backwards and destroys the object when the scale tween ends.
 */
using UnityEngine;
using Debug = UnityEngine.Debug;

public class RankRewardBox : MonoBehaviour 
{
    public UIButton CloseBtn;
    public GameObject ItemGrid;//预制体放在这里
    public UILabel Title;
    public TweenScale ts;// 缩放组件
    public TweenAlpha ta;
	
	void Start () 
    {
        EventDelegate.Add(CloseBtn.onClick, CloseBox);
        ts.from = new Vector3(0, 0, 0);
        ts.to = new Vector3(1, 1, 1);
        ts.PlayForward();
        ta.from = 0;
        ta.to = 1;
        ta.PlayForward();
    }

    private void CloseBox()
    {
        ts.PlayReverse();
        ta.PlayReverse();
        EventDelegate.Add(ts.onFinished, SelfDestory);
    }

    private void SelfDestory()
    {
        DestroyImmediate(gameObject);
    }
}
