/*
 * Drives a help screen with five tab buttons that switch one scrollable label between text entries
 * read from CommonData.Instance.OptionInfoTable.Data. Start wires every button through SetupBtn so
 * a click sends OnBtnClicked back to this object, then shows the first guide entry as if its tab
 * had been picked. OnBtnClicked records the clicked button in TargetBtn, recolours the tab
 * backgrounds through ChangeBtnStatus, disables only the clicked button, loads the matching entry
 * into announcement and pivot, and calls SetupAnnouncements. SetupAnnouncements reads only those
 * two fields, so both must be set before it runs.
 */
using UnityEngine;

public class HelpPageContents : MonoBehaviour {
	private string title = string.Empty;
	private string announcement = string.Empty;
	
	private UIWidget.Pivot pivot;
	private GameObject panel;
	private GameObject contents;
	
	
	private WidgetsCollector widgetCollector;
	private UIGeneralTopTitle topTitle;
	
	public GameObject guideBookBtn;
	public GameObject guideBookBtnBG;
	public GameObject guideBookBtn_2;
	public GameObject guideBookBtnBG_2;
	public GameObject FAQBtn;
	public GameObject FAQBtnBG;
	public GameObject FAQBtn_2;
	public GameObject FAQBtnBG_2;
	public GameObject aboutBtn;
	public GameObject aboutBtnBG;
	
	public UIScrollBar ScrollBar;
	public UILabel Announcements;
	public UILabel guideBookLabel;
	public UILabel FAQLabel;
	public UILabel aboutLabel;
	
	/// <summary>
	/// Button whose tab is currently shown; ChangeBtnStatus highlights its background and does
	/// nothing while it is null.
	/// </summary>
	private GameObject TargetBtn;
	
	private void Start () {
		
		// Each button gets its label from a translated string ID, and the third argument goes into
		// the courseNumber parameter of SetupBtn.
		SetupBtn(guideBookBtn, 5001203, "guideBookBtn");
		SetupBtn(guideBookBtn_2, 5001291, "guideBookBtn_2");
		SetupBtn(FAQBtn, 5001207, "FAQBtn");
		SetupBtn(FAQBtn_2, 5001292, "FAQBtn_2");
		SetupBtn(aboutBtn, 5006120, "aboutBtn");
		
		// Starts the content scrolled back to its beginning, as every tab switch in OnBtnClicked
		// does too.
		ScrollBar.scrollValue = 0;
		
		// Loads the first guide entry and turns its <br> markers into newlines, the same steps the
		// guideBookBtn branch of OnBtnClicked performs.
		CommonData.Instance.OptionInfoTable.Data.TryGetValue("GuideBook", out announcement);
		announcement = announcement.Replace("<br>", "\n");
		
		pivot = UIWidget.Pivot.TopLeft;
		
		SetupAnnouncements();
		
		// Marks the first tab as current: disabled so it cannot be clicked again, and stored in
		// TargetBtn so ChangeBtnStatus highlights it.
		guideBookBtn.GetComponent<UIButton>().isEnabled = false;
		TargetBtn = guideBookBtn;
		ChangeBtnStatus();
	}
	
	private void Update () {
		
	}
	/// <summary>
	/// Puts the text on the button's child named Label and registers the course, click sound, click
	/// message and double-click guard through MainUIGeneral; the UIButtonMessage routes a click to
	/// OnBtnClicked on this object with the clicked button as its argument.
	/// </summary>
	private void SetupBtn (GameObject button, string text, string courseNumber) {
		
		button.transform.FindChild("Label").GetComponent<UILabel>().text = text;
		
		MainUIGeneral.AddCourseButton(button,"systempage", courseNumber);
		
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddDoubleClickPreventer(button);
	}
	/// <summary>
	/// Resolves the text ID through CommonData.Instance.TranslatedString and hands the result to
	/// the string overload.
	/// </summary>
	private void SetupBtn (GameObject button, int textID, string courseNumber) {
		
		SetupBtn(button, CommonData.Instance.TranslatedString(textID), courseNumber);
	}
	
	public void ChangeBtnStatus () {
		if (TargetBtn != null) {
			// Every background first gets the same non-white tint, so only the one matched below
			// ends up white; a TargetBtn that matches none of the five leaves all of them tinted.
			guideBookBtnBG.GetComponent<UISprite>().color = new Color(0.443f, 0.423f, 0.349f, 1);
			guideBookBtnBG_2.GetComponent<UISprite>().color = new Color(0.443f, 0.423f, 0.349f, 1);
			FAQBtnBG.GetComponent<UISprite>().color = new Color(0.443f, 0.423f, 0.349f, 1);
			FAQBtnBG_2.GetComponent<UISprite>().color = new Color(0.443f, 0.423f, 0.349f, 1);
			aboutBtnBG.GetComponent<UISprite>().color = new Color(0.443f, 0.423f, 0.349f, 1);
			
			if (TargetBtn == guideBookBtn) {
				guideBookBtnBG.GetComponent<UISprite>().color = new Color(1, 1, 1, 1);
			} else if (TargetBtn == guideBookBtn_2) {
				guideBookBtnBG_2.GetComponent<UISprite>().color = new Color(1, 1, 1, 1);
			} else if (TargetBtn == FAQBtn) {
				FAQBtnBG.GetComponent<UISprite>().color = new Color(1, 1, 1, 1);
			} else if (TargetBtn == FAQBtn_2) {
				FAQBtnBG_2.GetComponent<UISprite>().color = new Color(1, 1, 1, 1);
			} else if (TargetBtn == aboutBtn) {
				aboutBtnBG.GetComponent<UISprite>().color = new Color(1, 1, 1, 1);
			}
		}
	}
	
	/// <summary>
	/// Each branch follows the same steps: reset the scroll, enable every button except src, load
	/// one OptionInfoTable entry into announcement, choose the pivot and refresh the label. A src
	/// that is none of the five buttons still updates TargetBtn and the highlight but changes no
	/// text.
	/// </summary>
	public void OnBtnClicked (GameObject src) {
		TargetBtn = src;
		ChangeBtnStatus();
		if (src == guideBookBtn) {
			ScrollBar.scrollValue = 0;
			
			guideBookBtn.GetComponent<UIButton>().isEnabled = false;
			guideBookBtn_2.GetComponent<UIButton>().isEnabled = true;
			FAQBtn.GetComponent<UIButton>().isEnabled = true;
			FAQBtn_2.GetComponent<UIButton>().isEnabled = true;
			aboutBtn.GetComponent<UIButton>().isEnabled = true;
			
			CommonData.Instance.OptionInfoTable.Data.TryGetValue("GuideBook", out announcement);
			announcement = announcement.Replace("<br>", "\n");
			
			pivot = UIWidget.Pivot.TopLeft;
			
			SetupAnnouncements();
		} else if (src == guideBookBtn_2) {
			ScrollBar.scrollValue = 0;
			
			guideBookBtn.GetComponent<UIButton>().isEnabled = true;
			guideBookBtn_2.GetComponent<UIButton>().isEnabled = false;
			FAQBtn.GetComponent<UIButton>().isEnabled = true;
			FAQBtn_2.GetComponent<UIButton>().isEnabled = true;
			aboutBtn.GetComponent<UIButton>().isEnabled = true;
			
			CommonData.Instance.OptionInfoTable.Data.TryGetValue("GuideBook2", out announcement);
			announcement = announcement.Replace("<br>", "\n");
			
			pivot = UIWidget.Pivot.TopLeft;
			
			SetupAnnouncements();
		} else if (src == FAQBtn) {
			ScrollBar.scrollValue = 0;
			
			guideBookBtn.GetComponent<UIButton>().isEnabled = true;
			guideBookBtn_2.GetComponent<UIButton>().isEnabled = true;
			FAQBtn.GetComponent<UIButton>().isEnabled = false;
			FAQBtn_2.GetComponent<UIButton>().isEnabled = true;
			aboutBtn.GetComponent<UIButton>().isEnabled = true;
			
			CommonData.Instance.OptionInfoTable.Data.TryGetValue("FAQ", out announcement);
			announcement = announcement.Replace("<br>", "\n");
			
			pivot = UIWidget.Pivot.TopLeft;
			
			SetupAnnouncements();
		} else if (src == FAQBtn_2) {
			ScrollBar.scrollValue = 0;
			
			guideBookBtn.GetComponent<UIButton>().isEnabled = true;
			guideBookBtn_2.GetComponent<UIButton>().isEnabled = true;
			FAQBtn.GetComponent<UIButton>().isEnabled = true;
			FAQBtn_2.GetComponent<UIButton>().isEnabled = false;
			aboutBtn.GetComponent<UIButton>().isEnabled = true;
			
			CommonData.Instance.OptionInfoTable.Data.TryGetValue("FAQ2", out announcement);
			announcement = announcement.Replace("<br>", "\n");
			
			pivot = UIWidget.Pivot.TopLeft;
			
			SetupAnnouncements();
		} else if (src == aboutBtn) {
			ScrollBar.scrollValue = 0;
			
			guideBookBtn.GetComponent<UIButton>().isEnabled = true;
			guideBookBtn_2.GetComponent<UIButton>().isEnabled = true;
			FAQBtn.GetComponent<UIButton>().isEnabled = true;
			FAQBtn_2.GetComponent<UIButton>().isEnabled = true;
			aboutBtn.GetComponent<UIButton>().isEnabled = false;
			
			CommonData.Instance.OptionInfoTable.Data.TryGetValue("About", out announcement);
			// Missing or empty About text becomes an empty string; otherwise the text goes through
			// MainUIGeneral.FormatString instead of the <br> replacement used by the other tabs.
			announcement = string.IsNullOrEmpty(announcement) ? string.Empty : MainUIGeneral.FormatString(announcement);
			// Placeholder {0} receives the version line and {1} the language; for example,
			// Version() returning 1.2 and Build() returning 34 gives Ver. 1.2 Build 34.
			announcement = string.Format(announcement, "Ver. " + ServerInterface.Version() +" Build "+ServerInterface.Build(), ServerInterface.GetLanguage());
			
			// About text is anchored at the top centre, while every other tab uses top-left.
			pivot = UIWidget.Pivot.Top;
			
			SetupAnnouncements();
		}
	}
	private void SetupAnnouncements () {
		Announcements.pivot = pivot;
		
		Announcements.text = announcement;
		
		// Measures the label after its text changes so the collider can follow the new height.
		Bounds labelBounds = NGUIMath.CalculateRelativeWidgetBounds(Announcements.transform);
		
		BoxCollider col = Announcements.collider as BoxCollider;
		Vector2 size = labelBounds.size;
		// Width is fixed at 565 and the centre x at half of that, so the collider spans x 0 to 565
		// while its height and vertical centre come from the text; a label 300 tall centred at y
		// -150 gets a 565 by 300 collider centred at (282.5, -150). The Vector2 values convert to
		// Vector3 with z 0.
		size.x = 565;
		Vector2 offset = labelBounds.center;
		offset.x = 282.5f;
		col.size = size;
		col.center = offset;
	}
}
