/*
 * Drives a stepwise tutorial HUD: each NextStep call advances a counter and switches the level
 * option panel, the three action buttons and the change button on or off for the new step. Steps 0
 * and 1 hide them all, steps 2 and 3 show only normal attack, and step 4 shows only the main
 * skill. Step 5 shows normal attack, dodge and skill, and steps 6 and 7 add the change button. The
 * level option panel stays hidden at every step.
 */
using UnityEngine;

public class TELRIRELTutorialMode : MonoBehaviour
{
    /// <summary>
    /// Starts at -1 so the first NextStep call lands on step 0. After step 7, further calls fall to
    /// default and leave the HUD as it was.
    /// </summary>
    int _iStep = -1;
    bool _bTutorialMode;
    /// <summary>
    /// All five HUD objects must be assigned in the Inspector, because NextStep calls SetActive on
    /// each of them without a null check.
    /// </summary>
    public GameObject _HUD_LevelOption;
    public GameObject _Btn1_NormalAttack;
    public GameObject _Btn2_Dodge;
    public GameObject _Btn3_MainSkill;
    public GameObject _HUD_ChangeBtn;

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
    /// <summary>
    /// Only stores the flag. NextStep does not read it, so callers must check it themselves.
    /// </summary>
    public bool TutorialMode
    {
        get { return _bTutorialMode; }
        set { _bTutorialMode = value; }
    }

    public void NextStep()
    {
        _iStep++;
        switch (_iStep)
        {
            case 0:
            case 1:
                _HUD_LevelOption.SetActive(false);
                _Btn1_NormalAttack.SetActive(false);
                _Btn2_Dodge.SetActive(false);
                _Btn3_MainSkill.SetActive(false);
                _HUD_ChangeBtn.SetActive(false);
                break;
            case 2:
            case 3:
                _HUD_LevelOption.SetActive(false);
                _Btn1_NormalAttack.SetActive(true);
                _Btn2_Dodge.SetActive(false);
                _Btn3_MainSkill.SetActive(false);
                _HUD_ChangeBtn.SetActive(false);
                break;
            case 4:
                _HUD_LevelOption.SetActive(false);
                _Btn1_NormalAttack.SetActive(false);
                _Btn2_Dodge.SetActive(false);
                _Btn3_MainSkill.SetActive(true);
                _HUD_ChangeBtn.SetActive(false);
                break;
            case 5:
                _HUD_LevelOption.SetActive(false);
                _Btn1_NormalAttack.SetActive(true);
                _Btn2_Dodge.SetActive(true);
                _Btn3_MainSkill.SetActive(true);
                _HUD_ChangeBtn.SetActive(false);
                break;
            case 6:
            case 7:
                _HUD_LevelOption.SetActive(false);
                _Btn1_NormalAttack.SetActive(true);
                _Btn2_Dodge.SetActive(true);
                _Btn3_MainSkill.SetActive(true);
                _HUD_ChangeBtn.SetActive(true);
                break;
            default: break;
        }
    }
}
