/*
 * Runs one selectable hero entry: SelectHero writes its CardID into the shared
 * UIMessageBox.chooseHeroID, and each entry's Update copies that value back, so only the entry
 * matching the latest choice shows SelectMark.
 */
using UnityEngine;

public class HeroChooseItem : MonoBehaviour {

	public UIButton			OnSelect;				//选择button
	public GameObject		SelectMark;				//选中的标志
	public UILabel			CardName;				//英雄名字
	public UILabel			CardDescribe;			//英雄描述
	public int				SelectCardID;			//武将包中选中的英雄
	public int				CardID;					//自己的英雄
	public UIMessageBox		uiMessageBox;			//要打开的messageBox

	void Start () {
		if(OnSelect) {
			EventDelegate.Add(OnSelect.onClick, SelectHero);
		}
	}

	void Update () {

		if(uiMessageBox != null) {
			SelectCardID = uiMessageBox.chooseHeroID;
		}

		if(SelectCardID == CardID) {
			SelectMark.SetActive(true);
		} else {
			SelectMark.SetActive(false);
		}
	}

	//选择武将时.判断是否选中.设置选中的ID
	public void SelectHero() {
		SelectCardID = CardID;
		if(uiMessageBox != null) {
			uiMessageBox.chooseHeroID = SelectCardID;
		}
	}
}
