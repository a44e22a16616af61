/*
 * Drives one floating damage or defence label. A create call styles it, pins it once to the
 * projected screen spot of a target, shows it, and after one second hands it back to
 * DamageBoardManager. The pool it returns to follows from the call: non-negative damage goes to
 * the normal pool, while negative damage and every defence board go to the miss pool. This matches
 * the prefab the manager loaded for each case.
 */
using UnityEngine;

public class DamageBoardController : MonoBehaviour {
    public UILabel damageLabel;
    public UILabel tipLabel;
    public Transform damageTransform;

    public Color normalColor = Color.white;
    public Color strongColor = Color.yellow;
    public Color weakColor = Color.blue;
    public Color pcColor = Color.red;

    public float normalScale = 1f;
    public float strongScale = 1.2f;
    public float weakScale = 0.8f;
    public float pcScale = 1f;

    private Camera _pUICamera;
    /// <summary>
    /// World position of the target, captured at creation; the board is placed from it once and
    /// does not follow later target movement.
    /// </summary>
    private Vector3 pos = Vector3.zero;

    void Awake()
    {
        // An object tagged UICamera must exist when the board wakes.
        _pUICamera = GameObject.FindGameObjectWithTag("UICamera").camera;
    }

    public void CreateDamageBoard(CDamageInfo damageInfo, Transform target)
    {
        // A negative value shows a translated string instead of the figure.
        damageLabel.text = (damageInfo.m_iValue >= 0) ? damageInfo.m_iValue.ToString() : CommonData.Instance.TranslatedString(5030020);

        // Each level sets scale, number colour and tip; for example, STRONG with strongScale 1.2
        // gives a localScale of (1.2, 1.2, 1.2). A level that matches no branch keeps whatever
        // styling the reused board last had.
        if (damageInfo.m_DamageLevel == CDamageInfo.DamageLevel.NORMAL)
        {
            damageTransform.localScale = Vector3.one * normalScale;
            damageLabel.color = normalColor;
            if(tipLabel != null)
            {
                tipLabel.color = normalColor;
                tipLabel.text = string.Empty;
            }
        }
        else if (damageInfo.m_DamageLevel == CDamageInfo.DamageLevel.STRONG)
        {
            damageTransform.localScale = Vector3.one * strongScale;
            damageLabel.color = strongColor;
            if(tipLabel != null)
            {
                tipLabel.color = strongColor;
                tipLabel.text = CommonData.Instance.TranslatedString(5002011);
            }
        }
        else if (damageInfo.m_DamageLevel == CDamageInfo.DamageLevel.WEAK)
        {
            damageTransform.localScale = Vector3.one * weakScale;
            damageLabel.color = weakColor;
            if(tipLabel != null)
            {
                tipLabel.color = weakColor;
                tipLabel.text = CommonData.Instance.TranslatedString(5002010);
            }
        }
        else if(damageInfo.m_DamageLevel == CDamageInfo.DamageLevel.PC)
        {
            damageTransform.localScale = Vector3.one * pcScale;
            damageLabel.color = pcColor;
            // PC damage colours the number with pcColor but leaves the tip empty and in
            // normalColor.
            if(tipLabel != null)
            {
                tipLabel.color = normalColor;
                tipLabel.text = string.Empty;
            }
        }

        pos = target.position;
        gameObject.SetActive(true);
        // The recycle target must match the prefab the manager picked with the same sign test.
        if(damageInfo.m_iValue >= 0)
        {
            Invoke("Recycle", 1f);
        }
        else
        {
            Invoke("RecycleMiss", 1f);
        }
        UpdatePosition();
    }

    public void CreateDefenceBoard(CHurtInfo.DefenceState defenceState, Transform target)
    {
        // Defence boards always use normal styling, reset here because the board may be reused
        // from an earlier damage display.
        damageTransform.localScale = Vector3.one * normalScale;
        damageLabel.color = normalColor;
        if(tipLabel != null)
        {
            tipLabel.color = normalColor;
            tipLabel.text = string.Empty;
        }

        switch (defenceState)
        {
            case CHurtInfo.DefenceState.DefDaze:
                damageLabel.text = CommonData.Instance.TranslatedString(5030037);//"抵抗眩晕";
                break;
            case CHurtInfo.DefenceState.DefIce:
                damageLabel.text = CommonData.Instance.TranslatedString(5030044);//"抵抗冰冻";
                break;
            case CHurtInfo.DefenceState.DefWeak:
                damageLabel.text = CommonData.Instance.TranslatedString(5030046);//"抵抗虚弱";
                break;
            case CHurtInfo.DefenceState.DefBlind:
                damageLabel.text = CommonData.Instance.TranslatedString(5030045);//"抵抗失明";
                break;
            case CHurtInfo.DefenceState.DefAttackSelfDamage:
                damageLabel.text = CommonData.Instance.TranslatedString(5030047);//"反伤免疫";
                break;
            case CHurtInfo.DefenceState.DefCatch:
                damageLabel.text = CommonData.Instance.TranslatedString(5030049);;//"抵抗捕获";
                break;
            default:
                Debug.LogError("No defence state");
                break;
        }

        pos = target.position;
        gameObject.SetActive(true);

        Invoke("RecycleMiss", 1f);
        UpdatePosition();
    }

    private void UpdatePosition()
    {
        // Raises the target point by 0.3, projects it to screen pixels with Camera.main, then maps
        // it back into UI-camera world space so the label overlays the target on the HUD.
        transform.position = _pUICamera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(pos + new Vector3(0, 0.3f, 0)));
    }

    private void Recycle()
    {
        DamageBoardManager.Instance.RecycleDamageBoard(this);
    }

    private void RecycleMiss()
    {
        DamageBoardManager.Instance.RecycleMissDamageBoard(this);
    }

}
