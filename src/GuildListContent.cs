/*
 * Sets up the guild search bar: Init localizes the labels, keeps the caller's search callback and
 * wires the search and reset buttons. A search click copies the input label's text into
 * gPage.GuildName before calling the stored callback, so the callback can read that name.
 */
using UnityEngine;


public class GuildListContent : MonoBehaviour
{
	public GuildPage gPage;
	public GameObject ScrollPanel;
	public UILabel TGuildNameLabel;
	public UIInput InputName;
	public UIButton SearchBtn;
	public UILabel SearchBtnLabel;
	public UIButton ResetBtn;
	public UILabel InputLabel;
	
	private EventDelegate.Callback OnSBtnClick;
	
	public void Init(EventDelegate.Callback searchBtn,EventDelegate.Callback resetBtn)
	{
		TGuildNameLabel.text = CommonData.Instance.TranslatedString(5060007);
		InputName.label.text = CommonData.Instance.TranslatedString(5060008);  
		SearchBtnLabel.text = CommonData.Instance.TranslatedString( 5000923);  		
		OnSBtnClick = searchBtn;
		
		EventDelegate.Add(SearchBtn.onClick,new EventDelegate.Callback(OnSearchBtnClick));
		EventDelegate.Add(ResetBtn.onClick,resetBtn);
		
	}
	
	public void OnSearchBtnClick() {
				gPage.GuildName = InputName.label.text; 
		// Search still updates GuildName when no callback was given.
		if(OnSBtnClick!=null)
			OnSBtnClick();		
	}
}
