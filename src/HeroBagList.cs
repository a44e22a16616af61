/*
 * Runs a hero-pack confirm panel. Update enables the OK button only while the shared UIMessageBox
 * holds a non-zero chooseHeroID. Clicking OK asks for confirmation, then sends that choice with
 * heroBagID to the server and destroys the box ten frames later.
 */
using UnityEngine;

public class HeroBagList : MonoBehaviour {

	private WidgetsCollector widgetCollector;
	public UIScrollBar scrollBar;
	public GameObject BtnOK;
	public UIMessageBox uiMessageBox;
	UILabel LabelOK;
	public int heroBagID;

	//设置WidgetsCollector
	void Awake() {
		widgetCollector = gameObject.GetComponent<WidgetsCollector>();
	}
	
	void Start () {
		if (BtnOK) {
			// Clearing first leaves OnBtnUsed as the only click handler.
			BtnOK.GetComponent<UIButton>().onClick.Clear();
			EventDelegate.Add(BtnOK.GetComponent<UIButton>().onClick,OnBtnUsed);
			LabelOK = BtnOK.GetComponentInChildren<UILabel>();
			if (LabelOK) {
				LabelOK.effectStyle = UILabel.Effect.None;
				LabelOK.text = CommonData.Instance.TranslatedString(5000660);
			}
		}
	}

	void Update () {
		if(uiMessageBox) {
			if(uiMessageBox.chooseHeroID != 0) {
				BtnOK.GetComponent<UIButton>().isEnabled = true;
				if(LabelOK) {
					LabelOK.effectStyle = UILabel.Effect.Outline8;
				}
			} else {
				BtnOK.GetComponent<UIButton>().isEnabled = false;
				if(LabelOK) {
					LabelOK.effectStyle = UILabel.Effect.None;
				}
			}
		}
	}

	/// <summary>
	/// The confirm text shows the chosen hero's name and x 1 inside an NGUI colour tag. On confirm
	/// the request carries heroBagID, the ID of the player's card found by that info ID, a count of
	/// 1 and the chosen hero; cancelling does nothing.
	/// </summary>
	void OnBtnUsed() {
		UIMessageBoxInfo messageBoxInfo = new UIMessageBoxInfo
		{
			title = CommonData.Instance.TranslatedString(5000031),
			infomation = string.Format("[00FF00]{0} x 1[-]\n{1}", CommonData.Instance.CardInfoTable.Data[uiMessageBox.chooseHeroID].Name, CommonData.Instance.TranslatedString(5062102)),
			okString = CommonData.Instance.TranslatedString(5000660),
			cancelBtnstring = CommonData.Instance.TranslatedString(5000661),
		};
		// 消耗武将包显示确认Box
		UIMessageBox.Show(messageBoxInfo, uiMessageBox.gameObject, new System.Action[] { () => {
			// 发送消息到服务端
			Game.GameApp.Instance.MsgHandler.GetGiftBagList(
					heroBagID, 
					Game.PlayerData.Instance.FindCardByInfoID(heroBagID).ID,
					1,
					uiMessageBox.chooseHeroID);
			// The box is removed after a delay and the reference cleared, after which Update stops
			// changing the OK button.
			CDaemon.CallAfterFrames(10,()=>{
				if (uiMessageBox) {
					Destroy(uiMessageBox.gameObject);
				}
				uiMessageBox = null;
			});
		}, () => {
			
		} });
	}
}
