/*
 * Holds editor-assigned references to the sprites, labels, slider and objects of one soul change
 * list item, for other code to fill in.
 */
using UnityEngine;

public class UISoulChangeItem : MonoBehaviour
{
    public UISprite Frame;
    public UISprite Background;
    public UISprite Type;
    public UITexture Icon;
    public UILabel Name;
    public UILabel SoulPercentage;
    public UILabel Level;
    public UISprite SoulBar;
    public UISlider SoulForeground;
    public GameObject Mask;
    public GameObject SoulMax;
    public GameObject goSoulBar;
    public GameObject JumpUpSoulPoint;
    public GameObject Checked;
    public RankBar RankBar;
}
