/*
 * Shows a battle report message from a prefab, closed through its single button or the Escape key.
 */
using UnityEngine;
using Game;

public class BattleReportDialog : MonoBehaviour {

    public UILabel description;
    public UILabel buttonLabel;
    public GameObject button;
    public GameObject window;
    public UILabel titleLable;
	/// <summary>
	/// Instantiates the prefab under parent and fills in the text. It wires the button's click to
	/// CloseWindow along with course, sound and double-click helpers, binds Escape, then plays the
	/// intro animation.
	/// </summary>
	public static BattleReportDialog Show(GameObject parent, string description) {

		BattleReportDialog dialog = NGUITools.AddChild(parent, (Resources.Load("UILocal/Prefabs/BattleReportDialogPanel") as GameObject)).GetComponent<BattleReportDialog>();
        dialog.transform.localPosition = new Vector3(0, -50, -50);
		dialog.description.text = description;
        dialog.buttonLabel.text = CommonData.Instance.TranslatedString(5000014);
        MainUIGeneral.AddCourseButton(dialog.button, "battlereportdialog", "ok");
		MainUIGeneral.AddUIButtonMessage(dialog.button, dialog.gameObject, "CloseWindow", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(dialog.button, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(dialog.button);
        
        KeyBindButton kb = dialog.button.AddComponent<KeyBindButton>();
        kb.Initialize(dialog.gameObject, KeyCode.Escape);

        dialog.window.animation.Play("SortButtonPage_in");

		return dialog;

	}
    

	void Start () {
        if (null != titleLable)
        {
            titleLable.text = CommonData.Instance.TranslatedString(5000331);
        }
	}
    
    /// <summary>
    /// Advances the course step for this button, plays the closing animation and destroys the
    /// object half a second later, leaving time for the animation.
    /// </summary>
    void CloseWindow() {
        CourseManager.Instance.NextStep(button.GetComponent<CourseButton>());
        window.animation.Play("SortButtonPage_out");
        Destroy(this.gameObject, 0.5f);
	}
    void OnDestroy()
    {
        description = buttonLabel = null;
        window = null;
    }
}
