/*
 * Panel for raising the player's saint level. On Start it sums the saint power of each
 * non-fragment card from the surpass list into specialValues[0]. ShowData compares that total with
 * the CompatExp thresholds of MilitarySaintTable to fill the before and after stat labels, the
 * progress text and slider, and the ok button's look and handler. Pressing ok either asks through
 * a MilitaryMessage popup or sends the level-up request directly, and a successful reply plays the
 * effect and calls ShowData again. Back shrinks the panel, refreshes the owning ContingentPage and
 * destroys the panel.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Game;

public class MilitarySaintContant : MonoBehaviour
{
	public UILabel TitleLabel;
	public UILabel CombatLabel;
	public UILabel ExpLabel;
	public UILabel InfoLabel;
	public GameObject OkBtn;
	public GameObject BackBtn;
	public UISlider ScrapEXP;

	public UILabel[] BF_Labels;
	public UILabel[] AF_Labels;
	public GameObject blur;

	public UISprite CheckSprite;

	/// <summary>
	/// Indexes specialValues; Max equals its single slot.
	/// </summary>
	public enum Kind
	{
		TotleComboCount = 0, 
		Max
	}

	public ContingentPage	page;

	/// <summary>
	/// Slot 0 holds the summed power; the anti-cheat accessors read and write the same array.
	/// </summary>
	private int[] specialValues = new int[1];

	/// <summary>
	/// Set while a level-up request or its effect is in progress so a second request is not sent;
	/// SfxAnimationFinish clears it.
	/// </summary>
	bool IsMilitray = false;

	private int[] AF_Data;

	List<Card> GeneralList;

	int militaryLevel;
	GameObject Tip;
	GameObject sfx;
	int UpLevel;
	/// <summary>
	/// Uses slot Kind.TotleComboCount, index 0, the same element that Start fills with the summed
	/// power.
	/// </summary>
	private int maxCombo
	{
		get { return GetAntiCheatValue(Kind.TotleComboCount); }
		set { SetAntiCheatValue(Kind.TotleComboCount, value); }
	}
	/// <summary>
	/// Below the top level, rows keyed militaryLevel-1, militaryLevel and militaryLevel+1 are read
	/// by key, so they must exist.
	/// </summary>
	public void ShowData()
	{
		militaryLevel = GameApp.Instance.SelfData.MilitarySaintLevel;
		CombatLabel.text =string.Format(MainUIGeneral.FormatString(5012004),specialValues[0]);
		EXP = specialValues[0];

		// The && short-circuits, so row militaryLevel+2 is read only when the table has more rows
		// than that. For example, at level 1 with 10 rows, a total above row 3's CompatExp sets
		// IsShowMessage and routes ok through the popup.
		if (militaryLevel + 2 < CommonData.Instance.MilitarySaintTable.Data.Count
		    && specialValues[0] - CommonData.Instance.MilitarySaintTable.Data[militaryLevel-1 + 3].CompatExp > 0) {
			IsShowMessage = true;
		} else {
			IsShowMessage = false;
		}

		// A level equal to the last row index counts as the top level. Both columns then show the
		// current row's stats and the progress text is a fixed string.
		if (CommonData.Instance.MilitarySaintTable.Data.Count - 1 == militaryLevel) {
			ExpLabel.text =CommonData.Instance.TranslatedString(5040274);	
			string[] bf_data = {
				string.Format(MainUIGeneral.FormatString(5012003),militaryLevel),
				string.Format(MainUIGeneral.FormatString(5012013),CommonData.Instance.MilitarySaintTable.Data[militaryLevel].Hp),
				string.Format(MainUIGeneral.FormatString(5012014),CommonData.Instance.MilitarySaintTable.Data[militaryLevel].Sp),
				string.Format(MainUIGeneral.FormatString(5012015),CommonData.Instance.MilitarySaintTable.Data[militaryLevel].Str),
				string.Format(MainUIGeneral.FormatString(5012016),CommonData.Instance.MilitarySaintTable.Data[militaryLevel].Int)
			};
			
			for (int i = 0; i < 5; i++) {
				BF_Labels[i].text = bf_data[i];
				AF_Labels[i].text = bf_data[i];
			}			
		} else {
			// Progress is measured from the previous row's threshold. With row level-1 at 100, row
			// level at 300 and a total of 250, the label reads 150/200.
			ExpLabel.text = (specialValues[0] - CommonData.Instance.MilitarySaintTable.Data[militaryLevel-1].CompatExp)
				+ "/" + (CommonData.Instance.MilitarySaintTable.Data[militaryLevel].CompatExp - CommonData.Instance.MilitarySaintTable.Data[militaryLevel-1].CompatExp);
			string[] bf_data = {
				string.Format(MainUIGeneral.FormatString(5012003),militaryLevel),
				string.Format(MainUIGeneral.FormatString(5012013),CommonData.Instance.MilitarySaintTable.Data[militaryLevel].Hp),
				string.Format(MainUIGeneral.FormatString(5012014),CommonData.Instance.MilitarySaintTable.Data[militaryLevel].Sp),
				string.Format(MainUIGeneral.FormatString(5012015),CommonData.Instance.MilitarySaintTable.Data[militaryLevel].Str),
				string.Format(MainUIGeneral.FormatString(5012016),CommonData.Instance.MilitarySaintTable.Data[militaryLevel].Int)
			};
			// The after column uses the next row and a different set of format strings from the
			// before column.
			UpLevel = militaryLevel + 1;
			string[] af_data = {
				string.Format(MainUIGeneral.FormatString(5012003),UpLevel),
				string.Format(MainUIGeneral.FormatString(5012009),CommonData.Instance.MilitarySaintTable.Data[UpLevel].Hp),
				string.Format(MainUIGeneral.FormatString(5012010),CommonData.Instance.MilitarySaintTable.Data[UpLevel].Sp),
				string.Format(MainUIGeneral.FormatString(5012011),CommonData.Instance.MilitarySaintTable.Data[UpLevel].Str),
				string.Format(MainUIGeneral.FormatString(5012012),CommonData.Instance.MilitarySaintTable.Data[UpLevel].Int)
			};

			for (int i = 0; i < 5; i++) {
				BF_Labels[i].text = bf_data[i];
				AF_Labels[i].text = af_data[i];
			}
		}

		OkBtn.GetComponentInChildren<UILabel>().text =CommonData.Instance.TranslatedString(5012005);

		UIButton okbtn = OkBtn.GetComponent<UIButton>();
		MainUIGeneral.AddCourseButton(OkBtn,"MilitarySaint","OkBtn");
		MainUIGeneral.AddCourseButton(BackBtn,"MilitarySaint","BackBtn");


			// The ok button is greyed and routed to OnOkClick_cancel at the top level, or when the
			// total is still under row militaryLevel's CompatExp. Otherwise it turns green, routes
			// to OnOkClick_ok and shows CheckSprite.
			if(CommonData.Instance.MilitarySaintTable.Data.Count - 1 == militaryLevel)
			{
				OkBtn.GetComponentInChildren<UILabel>().effectColor = Color.black;
				okbtn.normalSprite = okbtn.hoverSprite = okbtn.disabledSprite = okbtn.pressedSprite = "kf_n1_p015_3";
				okbtn.onClick.Clear();
				EventDelegate.Add(okbtn.onClick,OnOkClick_cancel);
				
				CheckSprite.enabled = false;
			}else{
				if(specialValues[0] - CommonData.Instance.MilitarySaintTable.Data[militaryLevel-1].CompatExp
				    < (CommonData.Instance.MilitarySaintTable.Data[militaryLevel].CompatExp - CommonData.Instance.MilitarySaintTable.Data[militaryLevel-1].CompatExp))
				{
					OkBtn.GetComponentInChildren<UILabel>().effectColor = Color.black;
					okbtn.normalSprite = okbtn.hoverSprite = okbtn.disabledSprite = okbtn.pressedSprite = "kf_n1_p015_3";
					okbtn.onClick.Clear();
					EventDelegate.Add(okbtn.onClick,OnOkClick_cancel);
					
					CheckSprite.enabled = false;
				}else{
					OkBtn.GetComponentInChildren<UILabel>().effectColor = new Color(0 , 0.39607843137254902f , 0.13333333333333333f);
					okbtn.normalSprite = okbtn.hoverSprite = okbtn.disabledSprite = okbtn.pressedSprite = "kf_n1_p013";
					okbtn.onClick.Clear();
					EventDelegate.Add(okbtn.onClick,OnOkClick_ok);
					CheckSprite.enabled = true;
				}
			}

		UIButton backbtn = BackBtn.GetComponent<UIButton>();
		backbtn.onClick.Clear();
		EventDelegate.Add(backbtn.onClick,OnBackClick);

		// The slider is full at the top level. Otherwise it takes the same ratio as the label, so
		// 150/200 gives 0.75, with the span looked up by the level held in PlayerData.Instance.
		if(CommonData.Instance.MilitarySaintTable.Data.Count - 1 == militaryLevel)
		{
			ScrapEXP.sliderValue = 1;
		}else{
			ScrapEXP.sliderValue = (specialValues[0] - CommonData.Instance.MilitarySaintTable.Data[militaryLevel - 1].CompatExp)
                / (float)(CommonData.Instance.MilitarySaintTable.Data[PlayerData.Instance.MilitarySaintLevel].CompatExp - CommonData.Instance.MilitarySaintTable.Data[PlayerData.Instance.MilitarySaintLevel-1].CompatExp);
		}
	}


	void SfxAnimationFinish()
	{
		// Run by Invoke one second after a successful level-up; it removes the effect and lets
		// another request through.
		if (sfx != null) {
			Destroy(sfx);
		}
		IsMilitray = false;
	}

	bool IsShowMessage = false;
	void OnOkClick_ok()
	{
		// When the total passes more than the next threshold the player is asked first; otherwise
		// a single level-up request goes out at once.
		if(IsShowMessage)
		{
			ShowMessage();
		}else{
			ShowLevelUp(false);
		}
	
	}

	int EXP;
	private void ShowMessage()
	{
		// Counts rows from key 0 upward while EXP is strictly above their CompatExp and stops at
		// the first that is not. With thresholds 0, 100, 300 and 600 and EXP 350, the count is 3,
		// which is shown as the reachable level.
		int level = 0;
		for (int i = 0; i < CommonData.Instance.MilitarySaintTable.Data.Count; i++) {
			if (EXP > CommonData.Instance.MilitarySaintTable.Data[i].CompatExp) {
				level ++;
			} else {
				break;
			}
		}
		// The popup is parented to this panel and moved to the PCName layer together with every
		// descendant, inactive ones included. It is then placed at z = -50.
		GameObject go =  NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/MilitaryMessage") as GameObject);

		go.layer = LayerMask.NameToLayer("PCName");
		foreach (var trans in go.GetComponentsInChildren<Transform>(true)) {
			trans.gameObject.layer = go.layer;
		}
		go.transform.localPosition = Vector3.back * 50;

		MilitaryMessage msg =  go.GetComponent<MilitaryMessage>();

		msg.Show(level);
		// Both callbacks lead to ShowLevelUp, with the one button passing false and the max button
		// passing true as the request's ismax flag.
		msg.OneMessage = ShowLevelUp;
		msg.MaxMessage = ShowLevelUp;
	}

	void ShowLevelUp(bool ismax)
	{


		// IsClickBtn is set before BtnClickCD runs, and while it is set this method and the other
		// button handlers ignore clicks.
		if (!GameApp.Instance.SelfData.IsClickBtn) {
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			if (!IsMilitray) {
				IsMilitray = true;
				// Sends the total, the current level and ismax. On success it plays a sound,
				// spawns the level-up effect, redraws through ShowData and schedules
				// SfxAnimationFinish after 1 second. On failure it shows a one-button message box
				// over this panel.
				GameApp.Instance.MsgHandler.CheckMilitarySaintLevel(specialValues[0],militaryLevel,ismax,logined => {
					CourseManager.Instance.NextStepForSendMessage();

					if(logined.m_Result)
					{
						Debug.Log("OK");
						GameAudioManager.PlaySound("Sound/UI/UI_equip_refine");
						sfx = NGUITools.AddChild(gameObject, Resources.Load("UILocal/SFX/MilitarySaint_LvUp") as GameObject);
						ShowData();
						
						Invoke("SfxAnimationFinish", 1f);
					}else{

						UIMessageBoxInfo message = new UIMessageBoxInfo();

						message.title = CommonData.Instance.TranslatedString(5000031);
						message.infomation = CommonData.Instance.TranslatedString(5000081);
						
						
						message.okString = CommonData.Instance.TranslatedString(5000014);
						
						UIMessageBox.Show(message,gameObject.GetComponent<UIPanel>(), new System.Action[] { null });
					}
				});
			}
		}
	}

	void OnOkClick_cancel()
	{
		if (!GameApp.Instance.SelfData.IsClickBtn) {
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			CourseManager.Instance.NextStepForSendMessage();

			// Shows a tip for the greyed ok button instead of sending a request.
			SetupTeamGroupTip(CommonData.Instance.TranslatedString(5012008));
		}
	}
	
	void OnBackClick()
	{
		if (!GameApp.Instance.SelfData.IsClickBtn) {
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			CourseManager.Instance.NextStepForSendMessage();
			
			// The panel shrinks over 0.2 seconds, and OnBack runs only when the tween ends.
			TweenScale.Begin(gameObject, 0.2f, Vector3.zero);
			TweenScale ts =   GetComponent<TweenScale>();
			ts.onFinished.Clear();
			EventDelegate.Add(ts.onFinished,OnBack);
		}
	}

	void OnBack()
	{
		page.CheckSainLevel();
		// The group number is shown one-based, so CurrentGroupID 0 displays as 1, followed by the
		// group's power.
		page.Combat.text = CommonData.Instance.TranslatedString(5000162) + (GameApp.Instance.SelfData.CurrentGroupID + 1) + " " + string.Format(MainUIGeneral.FormatString(5000263), FightingFormula.CardGroupPower(GameApp.Instance.SelfData.CurrentGroupID));
		Destroy(gameObject);
	}

	void SetupTeamGroupTip(string info)
	{
		// Tip keeps only the latest tip object, and DestoryTipImmediately destroys it if it is
		// still set.
		Tip = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
		Tip.layer = LayerMask.NameToLayer("PCName");
		foreach (var trans in Tip.GetComponentsInChildren<Transform>(true)) {
			trans.gameObject.layer = Tip.layer;
		}
		
		Tip.GetComponent<AllTip>().ShowTip(info);
	}
	
	void DestoryTipImmediately()
	{
		if(Tip != null)
		{
			Destroy(Tip);
		}
	}

	private List<Card> GetSurpassSelectorList()
	{
		List<Card> genList = new List<Card>();
		List<Card> cardAlbum = new List<Card>();
		cardAlbum.AddRange(GameApp.Instance.SelfData.CardAlbum.Values);
		var SurpassCardList = CommonData.Instance.SurpassDataTable.summonCardInfoIds;
		// For each id, takes the first owned card whose InfoID rounded down to hundreds matches,
		// so InfoID 10305 matches id 10300. Otherwise it builds a default card from the id's
		// FragmentID, and a null result is skipped.
		for (int i = 0; i < SurpassCardList.Count; i++) {
			Card card = GameApp.Instance.SelfData.CardAlbum.Values	
				.FirstOrDefault(item => SurpassCardList[i]== item.InfoID / 100 * 100);
			card = card ?? MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(SurpassCardList[i]).FragmentID);
			if (card != null)
				genList.Add(card);
		}
		return genList;
	}
	
	public List<Card> GetGeneralList()
	{
		GeneralList = new List<Card>();
		foreach (var item in GetSurpassSelectorList()) {
			// Fragment-type cards are left out, so only the remaining cards add to the power
			// total.
			if (item.Info.Type != CardType.Fragment) {
				GeneralList.Add(item);
			}
		}
		return GeneralList;	
	}

	// Use this for initialization
	void Start ()
	{
		// Starts at 1% scale and grows to full size over 0.2 seconds.
		gameObject.transform.localScale = Vector3.one*0.01f;
		TweenScale.Begin(gameObject, 0.2f, Vector3.one);
		TitleLabel.text = CommonData.Instance.TranslatedString(5012002);
		InfoLabel.text =  CommonData.Instance.TranslatedString(5012006);
		
		int addvalue = 0;
		List<Card> genList = GetGeneralList();
		for (int i = 0; i <genList.Count; i++) {
			addvalue += FightingFormula.CardMilitarySaintPower(genList[i]);
		}
		// Written directly rather than through maxCombo; ShowData reads this slot directly as
		// well.
		specialValues[0] = addvalue;
		ShowData();
		blurObj = blur.GetComponent<BlurObj>();
	}

	private void SetAntiCheatValue(Kind k, int val)
	{
		specialValues[(int)k] = SimpleCrypt.Crypt(val);
	}
	
	private int GetAntiCheatValue(Kind k)
	{
		// A stored 0 is returned as 0 without decrypting.
		if (specialValues[(int)k] == 0)
			return specialValues[(int)k];
		return SimpleCrypt.Decrypt(specialValues[(int)k]);
	}
	BlurObj blurObj;
	// Update is called once per frame
	void Update ()
	{
		
	}
}
