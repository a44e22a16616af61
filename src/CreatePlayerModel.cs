using UnityEngine;

/// <summary>
/// Turns a horizontal swipe across the character model into a switch to the previous or next
/// character group on the select page.
/// </summary>
public class CreatePlayerModel : MonoBehaviour
{
    void Start()
    {
        //取得選看待命卡模式頁面
        uiCharacterSelectPage = GameObject.Find("UICharacterSelectPage(Clone)").GetComponent<UICharacterSelectPage>();

    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
    public void PrevGroup()
    {
        uiCharacterSelectPage.Prev();
    }
    public void NextGroup()
    {
        uiCharacterSelectPage.Next();
    }
    
    //觸碰角色模型拖曳地方
    public void OnPress(bool isDown)
    {
        if (isDown)
        {
        }
        else
        {
            //判斷拖曳一段距離後離開才會觸發切換
            if (onDragging == true && Time.realtimeSinceStartup - startDragTime < 1f)
            {
                // A release counts as a swipe only if the drag lasted under one second and moved
                // more than teamWidth / 15 (500 / 15 ≈ 33 units) sideways; right goes back a
                // group, left goes forward.
                if (draggedDist.x > teamWidth / 15)
                {
                    PrevGroup();
                }
                else if (draggedDist.x < -teamWidth / 15)
                {
                    NextGroup();
                }
            }
            //離開後設置為否
            onDragging = false;
        }
    }
    private float startDragTime;
    /// <summary>
    /// OnDrag gets called every time the input is moved while a press is active.
    /// Compare with OnDragOver -- it gets called when a different draggable object gets dragged over this object.
    /// </summary>
    public void OnDrag(Vector2 delta)
    {
        // The first drag event of a press restarts both the distance and the timer, so distance
        // from an earlier press is never carried over.
        if (onDragging == false)
        {
            draggedDist = delta;
            startDragTime = Time.realtimeSinceStartup;
        }
        else
        {
            draggedDist = draggedDist + delta;
        }
        //設置為可拖曳
        onDragging = true;
    }
    private UICharacterSelectPage uiCharacterSelectPage;
    private bool onDragging;
    private Vector2 draggedDist;
    /// <summary>
    /// 設定切換影響寬度
    /// </summary>
    float teamWidth = 500f;
}
