/*
 * Represents one tab on the battle page, switching its button sprites between a selected and an
 * unselected look when Selected is set.
 */
using UnityEngine;

public class BattlePageTag : MonoBehaviour
{
    /// <summary>
    /// 四个页面，五行阵营 0 火，1 水，2 风，3，尖。 4，活动副本。用来标识此签9键的
    /// </summary>
    public int Camp { get; set; }

    public UILabel label;
    public UISprite icon_lock;
    public UIImageButton btn;
    bool selected;
    /// <summary>
    /// When selected, Camp values 0 to 3 all give "k02_p75a" for every button state and for the
    /// target sprite, while any other Camp leaves the name empty. Deselecting puts "k02_p75"
    /// everywhere.
    /// </summary>
    public bool Selected
    {
        get
        {
            return selected;
        }
        set
        {
            selected = value;
            if (selected)
            {
                string str = string.Empty;
                switch (Camp)
                {
                    case 0:
                        str = "k02_p75a";
                        break;
                    case 1:
                        str = "k02_p75a";
                        break;
                    case 2:
                        str = "k02_p75a";
                        break;
                    case 3:
                        str = "k02_p75a";
                        break;
                    default:
                        break;
                }
                btn.normalSprite = str;
                btn.disabledSprite = str;
                btn.hoverSprite = str;
                btn.pressedSprite = str;
                btn.target.spriteName = str;
            }
            else
            {
                btn.normalSprite = "k02_p75";
                btn.disabledSprite = "k02_p75";
                btn.hoverSprite = "k02_p75";
                btn.pressedSprite = "k02_p75";
                btn.target.spriteName = "k02_p75";
            }
        }
    }

    bool locked;
    public bool Locked
    {
        get
        {
            return locked;
        }
        set
        {
            locked = value;
            icon_lock.gameObject.SetActive(false);
        }
    }
}
