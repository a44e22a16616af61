/*
 * Shows one NGUI marker, a background sprite plus an optional point sprite chosen from a Type and
 * an end flag. A static helper turns integer camp codes into that Type.
 */
using UnityEngine;

public class SurpassPoint : MonoBehaviour {
    public enum Type {
        Empty       =   -1       ,
        Wu          =   0        ,
        Wei         =   1        ,
        Su          =   2        ,
        Han         =   3        ,
    }
    public UISprite background;
    public UISprite point;  

    private string[] bkSprite = new string[] {
        "kf_k01_p15b",
        "kf_k01_p15b",
        "kf_k01_p15b",
        "kf_k01_p15b"
    };

    private string[] pointSprite = new string[] {
        "kf_k01_p15",
        "kf_k01_p15",
        "kf_k01_p15",
        "kf_k01_p15"
    };

	void Start () {

    }
    public void Setup(Type type, bool isEnd)
    {
        // Picks the background index: Empty gives 0 or 1 and any other type gives 2 or 3, with
        // isEnd adding one. For example, Han with isEnd true gives 3. The point sprite is indexed
        // by the enum value 0–3, and Empty never reaches it.
        int i = type == Type.Empty ? 0 : 2;
        i = isEnd ? i + 1 : i;
        background.spriteName = bkSprite[i];
        background.MakePixelPerfect();
        if (type == Type.Empty)
        {
            point.enabled = false;
        }
        else
        {
            point.enabled = true;
            point.spriteName = pointSprite[(int)type];
        }
        point.transform.localPosition = 
            isEnd ? new Vector3(31, 0, -1) : new Vector3(31, 0, -1);
    }

    /// <summary>
    /// Camp codes do not follow the enum values: camp 1 gives Wei (1) and camp 3 gives Wu (0). Any
    /// code outside 1–4, including 0 and negatives, gives Empty.
    /// </summary>
    public static Type GetType(int camp)
    {
        if (camp == 1)
        {
            return SurpassPoint.Type.Wei;
        }
        else if (camp == 2)
        {
            return SurpassPoint.Type.Su;
        }
        else if (camp == 3)
        {
            return SurpassPoint.Type.Wu;
        }
        else if (camp == 4)
        {
            return SurpassPoint.Type.Han;
        }
        else
        {
            return SurpassPoint.Type.Empty;
        }
    }

    void OnDestroy()
    {
        background = null;
        point = null;
        bkSprite = null;
        pointSprite = null;
    }
}
