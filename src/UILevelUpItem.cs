/*
 * Holds a level-up entry's widget references, set on the Unity component in the editor; the shown
 * code never reads or writes them.
 */
using UnityEngine;

public class UILevelUpItem : MonoBehaviour
{
    public UISprite Frame;
    public UISprite Background;
    public UISprite Type;
    public UITexture Icon;
    public UILabel Name;
    public UILabel Level;
    public UILabel ExpPercentage;
    public UISprite ExpBar;
    public UISlider ExpForeground;
    public GameObject Mask;
    public GameObject LevelMax;
    public GameObject goExpBar;
    public GameObject JumpUpStatusPoint;
    public GameObject LvUpSfxPoint;
    public GameObject JumpUpExpPoint;
    public GameObject Checked;
    /// <summary>
    /// Starts at 268 for the experience bar, though a value saved in the editor replaces it.
    /// </summary>
    public int ExpBarMaxWidth = 268;

    void Start()
    {

    }
}
