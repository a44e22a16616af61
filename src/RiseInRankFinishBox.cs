/*
 * Fills the dialog shown after a successful rank-up with translated texts, a TreasureBtn for the
 * card, its name tinted by quality, and an OK callback.
 */
using UnityEngine;
using Game;

public class RiseInRankFinishBox : MonoBehaviour {
	public UILabel TipLabel;
	public UILabel InfoLabel;
	public GameObject TreasureIcon;
	public UILabel NameLabel;
	
	public UIButton OKBtn;
	public UILabel BtnLabel;
	
	private Color[] nameColors = new Color[]{
		new Color (1,1,1),
		new Color (0,0.9019608f,0),
		new Color (0,0.5882353f,1),
		new Color (0.8235294f,0,1),
		new Color (0.98039216f,1,0),
		new Color (1,0.7058824f,0)
	};
	
	public void Init(Card card,EventDelegate.Callback callback)
	{
		TipLabel.text = CommonData.Instance.TranslatedString(5063543);
        InfoLabel.text = CommonData.Instance.TranslatedString(5063544);
		
		// The placeholder field is replaced by the spawned child, which then receives the card.
		TreasureIcon = NGUITools.AddChild(TreasureIcon,
		                                   Resources.Load("UILocal/Prefabs/TreasureBtn") as GameObject);
		TreasureIcon.GetComponent<TreasureBtn>().SetCardInfo(card);

		NameLabel.text = card.Info.Name;
		// Info.Quality indexes the six colors, so it must be 0 to 5.
		NameLabel.color = nameColors[card.Info.Quality];
		BtnLabel.text = CommonData.Instance.TranslatedString(5000014);
		
		if(callback != null)
			EventDelegate.Add(OKBtn.onClick,callback);
	}
}
