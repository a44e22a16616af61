/*
 * Drives a two-character pick screen. ShowCracterSelect stores the starting name, selected index
 * and candidate cards. Start then fills fixed translated labels, wires the OK and character
 * buttons to methods by name, styles the labels and highlights the default choice. Clicking a
 * character swaps the enlarged, fading highlight between the two textures and rewrites the stat
 * and skill rows from the matching card. OK passes the input text and chosen index to
 * OnAcceptPlayerInfo and leaves the page through OnSelectOK. Start reads creatCards and
 * _chacterID, so ShowCracterSelect must run before Start; later calls redraw nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class CharacterSelect : UIPageControl
{
	/// <summary>
	/// Signature of the callback fired by OK: the typed name and the chosen index, 0 or 1.
	/// </summary>
	public delegate void ChacterSelectDelegate(string name, int cardID);

	private string _name = string.Empty;
	/// <summary>
	/// Index into creatCards: 0 or 1 after a click, -1 until then; OK does nothing while it is -1.
	/// </summary>
	private int _chacterID = -1;
	/// <summary>
	/// Candidate cards indexed by character slot; needs at least two entries whenever index 1 can
	/// be read.
	/// </summary>
	private List<Card> creatCards;
	private List<int> cardInfoIDs;
	
	public ChacterSelectDelegate OnAcceptPlayerInfo;
	
	public string Name
	{
		get{return _name; }
	}
	
	public int ChacterID
	{
		get{return _chacterID; }
	}
	
	public List<int> CardInfoIDs
	{
		set{cardInfoIDs = value;}
		get { return cardInfoIDs;}
	}
	
	public List<Card> CreatCards
	{
		set{creatCards = value;}
		get { return creatCards;}
	}

	public GameObject char1Btn;
	public GameObject char2Btn;
	public GameObject char1Sprite;
	public GameObject char1EnableSprite;
	public GameObject char2Sprite;
	public GameObject char2EnableSprite;
	public GameObject propertyTitle;
	/// <summary>
	/// Stat labels filled in the order HealthPoint, AttackValue, SKillPoint, IntPoint; more than
	/// four entries throws in UpdateCardInfo, since only four format IDs and values exist.
	/// </summary>
	public List<GameObject> propertys;
	public List<GameObject> skills;
	
	public GameObject inputLabel;
	public GameObject inputInfoLabel;
	public GameObject nameInput;
	public UIPageEventHandler OnSelectOK;
	public UIPageEventHandler OnBack;
	public GameObject okBtn;

	/// <summary>
	/// Scale values for a highlight texture: basicSize when idle, clickSize when selected;
	/// TweenScale animates between them.
	/// </summary>
	private Vector3 basicSize = new Vector3 (279f, 587f, 1);
	private Vector3 clickSize = new Vector3 (302f, 642f, 1f);
	private Color basicColor = new Color(1f,1f,1f, 1f);
	/// <summary>
	/// Same white with zero alpha, used as the start of a fade-in and the end of a fade-out.
	/// </summary>
	private Color tweenBaseColor = new Color(1f,1f,1f, 0f);
	private float tweenDuration = 0.2f;

	/// <summary>
	/// These strings are translated when the component instance is created, so CommonData must be
	/// ready by then.
	/// </summary>
	private string properTitleStr = CommonData.Instance.TranslatedString(5001001);
	private int[] propertyStrIDs = new int[]{5000122, 5000124, 5000123, 5000125};
	private string inputTitleStr = CommonData.Instance.TranslatedString(5001002);
	private string inputInfoStr = CommonData.Instance.TranslatedString(5001003);
	private string OKBtnStr = CommonData.Instance.TranslatedString(5000014);
	
	private void Start()
	{
		ShowStringLabel ();
		AddUIBtnMsg ();
		InitialLabelColor ();
		AddLabelEffect ();

		// Runs last because it needs creatCards already set by ShowCracterSelect.
		SetDefaultSelect ();
	}

	/// <summary>
	/// Only stores the values; a call after Start changes the state without updating the screen.
	/// </summary>
	public void ShowCracterSelect(string playerName, int id, List<Card> defaultCards)
	{
		_name = playerName;
		_chacterID = id;
		creatCards = defaultCards;
	}

	private void ShowStringLabel()
	{
		if (inputLabel != null && inputLabel.GetComponent<UILabel> () != null) 
		{
			inputLabel.GetComponent<UILabel> ().text = inputTitleStr;
		}

		if (inputInfoLabel != null && inputInfoLabel.GetComponent<UILabel> () != null) 
		{
			inputInfoLabel.GetComponent<UILabel> ().text = inputInfoStr;
		}

		if (nameInput != null && nameInput.GetComponent<UIInput> () != null) 
		{
			// Clearing the default text removes any placeholder, so an empty name shows a blank
			// field.
			nameInput.GetComponent<UIInput> ().defaultText = string.Empty;
			nameInput.GetComponent<UIInput>().label.text = string.Empty;
		}

		// With a stored name the input is prefilled; with none, the first child UILabel found is
		// blanked so no leftover text shows.
		if (Name != string.Empty) {
			if (nameInput != null && nameInput.GetComponent<UIInput> () != null) {
				nameInput.GetComponent<UIInput> ().text = Name;
			}
		} else if (nameInput != null && nameInput.GetComponentInChildren<UILabel> () != null) 
		{
			nameInput.GetComponentInChildren<UILabel>().text = Name;
		}
	
		if (propertyTitle != null && propertyTitle.GetComponent<UILabel> () != null) 
		{
			propertyTitle.GetComponent<UILabel> ().text = properTitleStr;
		}

		if (okBtn != null && okBtn.GetComponentInChildren<UILabel> () != null) 
		{
			okBtn.GetComponentInChildren<UILabel> ().text = OKBtnStr;
		}
	}

	private void InitialLabelColor()
	{
		if (inputLabel != null && inputLabel.GetComponent<UILabel> () != null) 
		{
			inputLabel.GetComponent<UILabel> ().color = MainUIGeneral.InputInfoColor;
		}
		
		if (inputInfoLabel != null && inputInfoLabel.GetComponent<UILabel> () != null) 
		{
			inputInfoLabel.GetComponent<UILabel> ().color = MainUIGeneral.TitleColor;
		}

		if (nameInput != null && nameInput.GetComponentInChildren<UILabel> () != null) 
		{
			nameInput.GetComponentInChildren<UILabel>().color = MainUIGeneral.ContentTitleColor;
		}
		
		if (propertyTitle != null && propertyTitle.GetComponent<UILabel> () != null) 
		{
			propertyTitle.GetComponent<UILabel> ().color = MainUIGeneral.TitleColor;
		}

		for (int index = 0; index < propertys.Count; ++index) 
		{
			if ( propertys[index] != null && propertys[index].GetComponent<UILabel> () != null) 
			{
				propertys[index].GetComponent<UILabel> ().color = MainUIGeneral.ContentColor;
			}
		}

		for(int index = 0; index < skills.Count; ++index)
		{
			if (skills[index] != null && skills[index].GetComponent<SkillInfoBar>() != null)
			{
				SkillInfoBar skillBar = skills[index].GetComponent<SkillInfoBar>();
				if (skillBar.skillName != null && skillBar.skillName.GetComponent<UILabel> () != null) 
				{
					skillBar.skillName.GetComponent<UILabel> ().color = MainUIGeneral.TitleColor;
				}
				
				if (skillBar.skillLV != null && skillBar.skillLV.GetComponent<UILabel> () != null) 
				{
					skillBar.skillLV.GetComponent<UILabel> ().color = MainUIGeneral.TitleColor;
				}
				
				if (skillBar.skillDesc != null && skillBar.skillDesc.GetComponent<UILabel> () != null) 
				{
					skillBar.skillDesc.GetComponent<UILabel> ().color = MainUIGeneral.ContentTitleColor;
				}
			}
		}

		if (okBtn != null && okBtn.GetComponentInChildren<UILabel> () != null) 
		{
			okBtn.GetComponentInChildren<UILabel> ().color = MainUIGeneral.NormalBtnColor;
		}
	}

	private void AddLabelEffect()
	{
		if (inputLabel != null && inputLabel.GetComponent<UILabel> () != null) 
		{
			MainUIGeneral.AddNomalContentOutline(inputLabel);
		}
		
		if (inputInfoLabel != null && inputInfoLabel.GetComponent<UILabel> () != null) 
		{
			MainUIGeneral.AddNomalContentOutline(inputInfoLabel);
		}

		if (nameInput != null && nameInput.GetComponentInChildren<UILabel> () != null) 
		{
			MainUIGeneral.AddNomalContentOutline(nameInput.GetComponentInChildren<UILabel>().gameObject);
		}
		
		if (propertyTitle != null && propertyTitle.GetComponent<UILabel> () != null) 
		{
			MainUIGeneral.AddNomalContentOutline(propertyTitle);
		}

		for (int index = 0; index < propertys.Count; ++index) 
		{
			if ( propertys[index] != null && propertys[index].GetComponent<UILabel> () != null) 
			{
				MainUIGeneral.AddNomalContentOutline(propertys[index]);
			}
		}
		
		if (okBtn != null && okBtn.GetComponentInChildren<UILabel> () != null) 
		{
			MainUIGeneral.AddNomalContentOutline(okBtn.GetComponentInChildren<UILabel>().gameObject);
		}
	}
	
	private void AddUIBtnMsg()
	{
		if (okBtn != null) 
		{
			// UIButtonMessage calls handlers by method name, so renaming OnOKClick, OnChar1Click
			// or OnChar2Click disconnects these buttons without any compile error.
			MainUIGeneral.AddUIButtonMessage (okBtn, gameObject, "OnOKClick", UIButtonMessage.Trigger.OnClick);
		}

		if (char1Btn != null) 
		{
			MainUIGeneral.AddUIButtonMessage(char1Btn, gameObject, "OnChar1Click", UIButtonMessage.Trigger.OnClick);
		}

		if (char2Btn != null) 
		{
			MainUIGeneral.AddUIButtonMessage(char2Btn, gameObject, "OnChar2Click", UIButtonMessage.Trigger.OnClick);
		}
	}

	private void SetDefaultSelect()
	{
		// Any value other than 0, including the unselected -1, highlights the second character,
		// but _chacterID itself is left unchanged.
		if (_chacterID == 0) 
		{
			EnableChar1Sprite(true);
			EnableChar2Sprite(false);
			TweenScale(char1EnableSprite, basicSize, clickSize, tweenDuration);
		} else 
		{
			EnableChar1Sprite(false);
			EnableChar2Sprite(true);
			TweenScale(char2EnableSprite, basicSize, clickSize, tweenDuration);
		}

		// With nothing chosen (-1) the highlighted second card's info is shown; a list shorter
		// than the index + 1 throws.
		UpdateCardInfo (creatCards[_chacterID == -1 ? 1 : _chacterID]);
	}

	private void UpdateCardInfo(Card card)
	{
		// Order must match propertyStrIDs and the propertys labels: index 0 pairs HealthPoint with
		// the first format ID, and so on through IntPoint.
		int[] values = new int[]{card.HealthPoint, card.AttackValue, card.SKillPoint, card.IntPoint};
		for (int index = 0; index < propertys.Count; ++index) 
		{
			if ( propertys[index] != null && propertys[index].GetComponent<UILabel> () != null) 
			{
				propertys[index].GetComponent<UILabel> ().text = string.Format(MainUIGeneral.FormatString(propertyStrIDs[index]), values[index]);
			}
		}

		// Bounded by both the card's skill count and the rows available: three skills with two
		// rows fill only two rows.
		for (int index = 0; index < card.SkillLevelList.Length; ++index) 
		{
			if (index < skills.Count && skills[index] != null && skills[index].GetComponent<SkillInfoBar>() != null) 
			{
				skills[index].GetComponent<SkillInfoBar>().ShowSkillInfomation(card, index);
			}
		}
	}

	/// <summary>
	/// Any existing TweenScale is replaced by a fresh one, so a click mid-animation restarts from
	/// the given start value instead of continuing the old tween.
	/// </summary>
	private void TweenScale(GameObject target, Vector3 from, Vector3 to, float duration)
	{
		if (target != null) 
		{
			TweenScale tweenScale = target.GetComponent<TweenScale>();
			if (tweenScale != null) 
			{
				GameObject.Destroy(tweenScale);
			}
			
			tweenScale = target.AddComponent<TweenScale>();
			tweenScale.from = from;
			tweenScale.to = to;
			tweenScale.duration = duration;
			tweenScale.ResetToBeginning();
			tweenScale.Play(true);
		}
	}

	/// <summary>
	/// Same replace-and-play pattern as TweenScale, applied to colour; between basicColor and
	/// tweenBaseColor only the alpha changes, from 1 to 0 or back.
	/// </summary>
	private void TweenColor(GameObject target, Color from, Color to, float duration)
	{
		if (target != null) 
		{
			TweenColor tweenColor = target.GetComponent<TweenColor>();
			if (tweenColor != null) 
			{
				GameObject.Destroy(tweenColor);
			}
			
			tweenColor = target.AddComponent<TweenColor>();
			tweenColor.from = from;
			tweenColor.to = to;
			tweenColor.duration = duration;
			tweenColor.ResetToBeginning();
			tweenColor.Play(true);
		}
	}

	/// <summary>
	/// The chosen texture is shown at once, grows from basicSize to clickSize and fades in over 0.1
	/// s. The other texture shrinks back and fades out, and Invoke disables it after the same 0.1 s
	/// so the fade-out is seen first.
	/// </summary>
	private void SetCardSpriteTween(int cardIndex)
	{
		if (cardIndex == 0) 
		{
			EnableChar1Sprite(true);
			// Invoke finds the method by name, so DisableChar2Sprite and DisableChar1Sprite must
			// keep these names.
			Invoke("DisableChar2Sprite", 0.1f);
			TweenScale(char1EnableSprite, basicSize, clickSize, tweenDuration);
			TweenColor(char1EnableSprite, tweenBaseColor, basicColor, 0.1f);
			TweenScale(char2EnableSprite, clickSize, basicSize, tweenDuration);
			TweenColor(char2EnableSprite, basicColor, tweenBaseColor, 0.1f);
		} else 
		{
			Invoke("DisableChar1Sprite", 0.1f);
			EnableChar2Sprite(true);
			TweenScale(char2EnableSprite, basicSize, clickSize, tweenDuration);
			TweenColor(char2EnableSprite, tweenBaseColor, basicColor, 0.1f);
			TweenScale(char1EnableSprite, clickSize, basicSize, tweenDuration);
			TweenColor(char1EnableSprite, basicColor, tweenBaseColor, 0.1f);
		}
	}

	/// <summary>
	/// Shows or hides the highlight by toggling only the UITexture component, so the GameObject and
	/// its tweens stay active.
	/// </summary>
	private void EnableChar1Sprite(bool enable)
	{
		if (char1EnableSprite != null && 
			char1EnableSprite.GetComponent<UITexture>() != null) 
		{
			char1EnableSprite.GetComponent<UITexture>().enabled = enable;
		}
	}

	private void EnableChar2Sprite(bool enable)
	{
		if (char2EnableSprite != null && 
			char2EnableSprite.GetComponent<UITexture>() != null) 
		{
			char2EnableSprite.GetComponent<UITexture>().enabled = enable;
		}
	}

	private void DisableChar1Sprite()
	{
		EnableChar1Sprite (false);
	}
	
	private void DisableChar2Sprite()
	{
		EnableChar2Sprite (false);
	}

	/// <summary>
	/// Caps the input at ten characters by cutting off the rest; throws if nameInput has no
	/// UIInput.
	/// </summary>
	private void NameInput()
	{
		string tmp = nameInput.GetComponent<UIInput>().text;
		
		if (tmp.Length > 10)
		{
			nameInput.GetComponent<UIInput>().text = tmp.Substring(0, 10);
		}
	}
	
	private void OnChar1Click()
	{
		// Clicking the already selected character does nothing, so the highlight tween is not
		// replayed.
		if (_chacterID != 0) {
			_chacterID = 0;
			SetCardSpriteTween (_chacterID);
			UpdateCardInfo (creatCards [_chacterID]);
		}
	}

	private void OnChar2Click()
	{
		if (_chacterID != 1) {
			_chacterID = 1;
			SetCardSpriteTween (_chacterID);
			UpdateCardInfo (creatCards [_chacterID]);
		}
	}

	private void OnOKClick()
	{
		// The name is passed on as typed, empty or not; only the character index is checked.
		string name = nameInput.GetComponent<UIInput>().text;
		
		// Stays -1 until a character is clicked, unless ShowCracterSelect supplied 0 or 1, even
		// though SetDefaultSelect already highlights the second character.
		if (ChacterID != -1) 
		{
			if(OnAcceptPlayerInfo != null)
			{
				OnAcceptPlayerInfo(name, ChacterID);
			}

			LeaveFunction (OnSelectOK);
		}
	}

	private void OnCancelClick()
	{
		LeaveFunction (OnBack);
	}

	private void OnDestroy()
	{
		MRelease.ClearAllObjectPoint (this);
	}
}
