/*
 * Validates a guild name typed into a popup and hands it to the owning GuildPage. Init wires the
 * widgets and buttons, and the OK button runs OnOkClick. OnOkClick checks for an empty name, then
 * calls CheckNameLength, then checks the name filter table. Only a name that passes all three is
 * stored in gPage.GuildName before the caller's OK callback runs. gPage must be set before OK is
 * pressed, because every failure message is shown on its panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuildNameInputContent : MonoBehaviour {

	public GuildPage gPage;
	private WidgetsCollector widgetCollector;

	/// <summary>
	/// Holds the caller's OK callback so that it runs only after validation, instead of being bound
	/// to the button directly.
	/// </summary>
	private EventDelegate.Callback OnOkBtnClick;

	/// <summary>
	/// Slots 0 to 8 of the collector map to these widgets in a fixed order that the prefab must
	/// match. Each property returns null until Init assigns widgetCollector.
	/// </summary>
	private GameObject OKBtn { get{return widgetCollector ? widgetCollector.collects[0] as GameObject : null;}}

	private GameObject CancelBtn { get{return widgetCollector ? widgetCollector.collects[1] as GameObject : null;}}

	private GameObject NameInputBtn { get{return widgetCollector ? widgetCollector.collects[2] as GameObject : null;}}

	private GameObject NameLimitLabel { get{return widgetCollector ? widgetCollector.collects[3] as GameObject : null;}}

	private GameObject Title { get{return widgetCollector ? widgetCollector.collects[4] as GameObject : null;}}
	private GameObject CostLabel { get{return widgetCollector ? widgetCollector.collects[5] as GameObject : null;}}
	private GameObject CancelLabel { get{return widgetCollector ? widgetCollector.collects[6] as GameObject : null;}}
	private GameObject OKLabel { get{return widgetCollector ? widgetCollector.collects[7] as GameObject : null;}}
	private GameObject CostCountLabel { get{return widgetCollector ? widgetCollector.collects[8] as GameObject : null;}}
	/// <summary>
	/// Must run first, because it fetches the collector that every widget property reads. Cancel
	/// invokes dCancel directly with no checks.
	/// </summary>
	public void Init(EventDelegate.Callback dOK, EventDelegate.Callback dCancel, string BoxTitleName) {
		OnOkBtnClick = dOK;
		widgetCollector = GetComponent<WidgetsCollector>();
		Title.GetComponent<UILabel>().text = BoxTitleName;
		EventDelegate.Add(OKBtn.GetComponent<UIButton>().onClick, OnOkClick);
		EventDelegate.Add(CancelBtn.GetComponent<UIButton>().onClick, dCancel);
		NameLimitLabel.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5001003);
		NameInputBtn.GetComponent<UIInput>().label.text = CommonData.Instance.TranslatedString(5060008);
		// Overwrites the BoxTitleName text set above, so the title shown is this translated
		// string.
		Title.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5060020);
		CostLabel.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5060015);
		// Prefixes the cost read from GameSettings with an NGUI colour tag.
		CostCountLabel.GetComponent<UILabel>().text = "[ffff00]" + GameSettings.Instance.GenerateGuild.ToString();
		CancelLabel.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5040277);
		OKLabel.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5040276);
	
	}


	/// <summary>
	/// Weights each letter or digit: A to Z count 2, other characters below 255 count 1, and the
	/// rest count 2. So "Abc" weighs 4, and eight CJK characters weigh 16, which is over the limit
	/// of 14. Any other character, such as a space or punctuation, fails with its own message
	/// before the length is judged.
	/// </summary>
	bool CheckNameLength(string sName) {
		int len = 0;
		bool bSpecialChar = true; 
		for (int n = 0; n < sName.Length; n++) {
			if (char.IsLetterOrDigit(sName, n ))
			{
				if (sName[n] >= 'A' && sName[n] <= 'Z') {
					len += 2;
				} else if (sName[n] < 255) {
					len += 1;
				} else {
					len += 2;
				}
			} else if (!( char.IsLetterOrDigit(sName, n)) ) {
				bSpecialChar = false;
			}
			
		}
		if (bSpecialChar == false)
		{
			UIMessageBox.Show(gPage.PagePanel, MainUIGeneral.FormatString(5001031), MainUIGeneral.FormatString(5001043), MainUIGeneral.FormatString(5000014), null);
			return false;
		}
		if (len > 14 || sName.Length <= 0)  {
			string tips = string.Format(MainUIGeneral.FormatString(5001032), "1~14");
			UIMessageBox.Show(gPage.PagePanel, MainUIGeneral.FormatString(5001031), tips, MainUIGeneral.FormatString(5000014), null);
		return false;}
		return true;
	}
		
	void OnOkClick() {
		// Reads UIInput.value, not the label text, which shows the default text when empty.
		string sSelfName = NameInputBtn.GetComponent<UIInput>().value;
		if (sSelfName == string.Empty)
		{
			UIMessageBox.Show(gPage.PagePanel, MainUIGeneral.FormatString(5001011), CommonData.Instance.TranslatedString(5061060), MainUIGeneral.FormatString(5000014), null);
			return;
		}
		
		if (false == CheckNameLength(sSelfName)) return;
		
		foreach (KeyValuePair<int, NameFilterEntry> iter in CommonData.Instance.NameFilterTable.Data)
		{
			// This is a substring match, so a banned entry anywhere inside the name rejects it.
			// The first match shows the message and clears the input's label text.
			if (sSelfName.Contains(iter.Value.m_FilterStr))
			{
				UIMessageBox.Show(gPage.PagePanel, MainUIGeneral.FormatString(5001011), CommonData.Instance.TranslatedString(5061060), MainUIGeneral.FormatString(5000014), null);
				NameInputBtn.GetComponent<UIInput>().label.text = string.Empty;
				return;
			}
		}
		gPage.GuildName = sSelfName;
		if (OnOkBtnClick != null) OnOkBtnClick();
	}
}
