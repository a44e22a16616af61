/*
 * Opens a confirm dialog that shows one PvP player together with OK and Cancel buttons. Show loads
 * the dialog prefab, positions it, stores both callbacks and sets Info, which adds a player row
 * with its accept button hidden. Start fills the labels from labelsTextID, wires both buttons,
 * binds Escape to Cancel and plays "enter". A click plays "leave" and, 0.25 seconds later, calls
 * LeaveOK or LeaveCancel. Only the cancel path destroys the dialog, so an OK callback must close
 * it itself.
 */
using UnityEngine;

public class PvpAddDialog : MonoBehaviour {
	public AnimationClip[] contentsAni;
	
	#region 成員
	public GameObject content;
	public GameObject btnOK;
	public GameObject btnCancel;
	
	public UILabel btnOKLabel;
	public UILabel btnCancelLabel;
	public UILabel title;
	public UILabel label;
	
	public BtnClicked Ok;
	public BtnClicked Cancel;
	
	private Pvp.Player info;
	private PvpSelectPageItem psi;
	
	/// <summary>
	/// Indexed by LabelKind: OK, Cancel, Title. A change made with SetLabelTextID only shows if it
	/// is made before Start reads these values.
	/// </summary>
	private int[] labelsTextID = {
		5000014,
		5000023,
		5000251,
	};
	
	private Vector3 PvpDataPosition = new Vector3(0, 17, 0);

	#endregion
	
	#region 屬性
	public Pvp.Player Info{
		get{
			return info;	
		}
		// Every assignment adds a new PvpSelectPageItem under content, so setting Info twice
		// leaves two rows.
		set{
			info = value;
			psi = NGUITools.AddChild(content, Resources.Load("UILocal/Prefabs/PvpSelectPageItem") as GameObject).GetComponent<PvpSelectPageItem>();
			psi.transform.localPosition = PvpDataPosition;
			psi.acceptButton.gameObject.SetActive(false);
			psi.PvpPlayer = info;	
		}
	}
	#endregion
	
	#region 初始化
	/// <summary>
	/// INIT function
	/// </summary>
	/// <param name="parent">加到哪個元件底下</param>
	/// <param name="info">要顯示的玩家資料</param>
	/// <param name="ok">確定按鈕的回調</param>
	/// <param name="cancel">取消按鈕的回調</param>
	public static PvpAddDialog Show(GameObject parent, Pvp.Player info, BtnClicked ok, BtnClicked cancel) {
		PvpAddDialog result;
		
		GameObject src = Resources.Load("UILocal/Prefabs/PvpAddPanel") as GameObject;
		result = NGUITools.AddChild(parent, src).GetComponent<PvpAddDialog>();
		
		// Start runs on a later frame, so a caller can still call SetLabelTextID on the returned
		// dialog in the same frame as Show.
		result.transform.localPosition = new Vector3(0, -90, -40);
		
		result.Ok = ok;
		result.Cancel = cancel;
		
		result.Info = info;
		
		return result;
	}
	
	public delegate void BtnClicked(PvpAddDialog src);
	
	public void SetLabelTextID(LabelKind kind, int id) {
		labelsTextID[(int)kind] = id;
	}
	
	public int GetLabelTextID(LabelKind kind) {
		return labelsTextID[(int)kind];
	}
	
	void Start() {
		btnOKLabel.text = CommonData.Instance.TranslatedString(GetLabelTextID(LabelKind.OK));
		btnCancelLabel.text = CommonData.Instance.TranslatedString(GetLabelTextID(LabelKind.Cancel));
		title.text = CommonData.Instance.TranslatedString(GetLabelTextID(LabelKind.Title));
		
		MainUIGeneral.AddCourseButton(btnOK, "PvpAddDialog", "ok");
		MainUIGeneral.AddUIButtonMessage(btnOK, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(btnOK, MainUIGeneral.SoundAgree);
		
		MainUIGeneral.AddCourseButton(btnCancel, "PvpAddDialog", "cancel");
		MainUIGeneral.AddUIButtonMessage(btnCancel, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(btnCancel, MainUIGeneral.SoundCancel);
		
		// Pressing Escape goes through the cancel button and takes the same path as clicking it.
		KeyBindButton kbb = btnCancel.AddComponent<KeyBindButton>();
		kbb.Initialize(gameObject, KeyCode.Escape);
		
		SetupAnimations();

		PlayAnimation("enter", null);
	}
	
	void SetupAnimations() {
		if (content.animation == null) {
			content.AddComponent<Animation>();
			content.animation.AddClip(contentsAni[0], "enter");
			content.animation.AddClip(contentsAni[1], "leave");
		}
	}

	
	void PlayAnimation (string clipName, string callback) {
		content.animation.Play(clipName);
		if (callback != null)
			Invoke(callback, 0.25f);
	}
	#endregion
	
	#region 按鈕回調
	/// <summary>
	/// Any source other than btnOK, including the Escape binding on btnCancel, is treated as
	/// cancel.
	/// </summary>
	void OnBtnClicked(GameObject src){
		if (src == btnOK) {
			PlayAnimation("leave", "LeaveOK");
		}
		else {
			PlayAnimation("leave", "LeaveCancel");
		}
	}
	void LeaveOK(){
		if (Ok != null) {
			Ok(this);
		}
	}
	
	void LeaveCancel(){
		if (Cancel != null) {
			Cancel(this);
		}
		Destroy(gameObject);
	}
	#endregion
	
	#region 列舉
	/// <summary>
	/// Total equals the number of real kinds, which is 3 and matches the length of labelsTextID.
	/// </summary>
	public enum LabelKind {OK, Cancel, Title, Total};
	#endregion
	void OnDestroy() {
		
		btnOK = null;
		btnCancel = null;
		
		btnOKLabel = null;
		btnCancelLabel = null;
		title = null;
		
		labelsTextID = null;
		
		Ok = null;
		Cancel = null;
		
	}
}
