/*
 * Shows a PvP rank-battle reward rules panel for the player's Rank. On Start it fills the title, a
 * rank-band text, the gold, silver and point amounts from the reward table, and fifteen translated
 * rule lines. The back button then shrinks the panel away and destroys it, telling the parent
 * battle page to show its models again.
 */
using UnityEngine;

public class RewardRules : MonoBehaviour
{
	public GameObject thisObj;
	
	//標題////////////////////////
	public UILabel titleLabel;
	public UILabel myRankInfo;
	public GameObject gold;
	public GameObject silver;
	public GameObject honor;
	public UILabel goldValue;
	public UILabel silverValue;
	public UILabel honorValue;
	////////////////////////////
	
	//一般規則///////////////////
	public UILabel InfoLabel;
	///////////////////////////

	
	public GameObject backBtn;
	
	/// <summary>
	/// Must be set before Start runs, because both the rank text and the reward lookup read it only
	/// once there.
	/// </summary>
	public int Rank;
	/// <summary>
	/// Optional; when set it must hold a PvpRankBattlePage component, which is told to re-enable
	/// its models on close.
	/// </summary>
	public GameObject parent;
	
	// Use this for initialization
	void Start ()
	{
		titleLabel.text = CommonData.Instance.TranslatedString(8501000);
		
		RankLabel();
		Reward();
		
		SetupBtn(backBtn, "backBtn");
		
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	void RankLabel()
	{
		// Ranks 1 to 10 each get their own text; larger ranks fall into bands. The suffix 8500999
		// is appended after a space in every case.
		if(Rank == 1)
      	{
          	myRankInfo.text = CommonData.Instance.TranslatedString(8500001) +" "+ CommonData.Instance.TranslatedString(8500999);
      	}
      	else if(Rank == 2)
      	{
          	myRankInfo.text = CommonData.Instance.TranslatedString(8500002) +" "+ CommonData.Instance.TranslatedString(8500999);
      	}
      	else if(Rank == 3)
      	{
          	myRankInfo.text = CommonData.Instance.TranslatedString(8500003) +" "+ CommonData.Instance.TranslatedString(8500999);
      	}
      	else if(Rank == 4)
      	{
          	myRankInfo.text = CommonData.Instance.TranslatedString(8500004) +" "+ CommonData.Instance.TranslatedString(8500999);
      	}
      	else if(Rank == 5)
      	{
          	myRankInfo.text = CommonData.Instance.TranslatedString(8500005) +" "+ CommonData.Instance.TranslatedString(8500999);
      	}
      	else if(Rank == 6)
      	{
          	myRankInfo.text = CommonData.Instance.TranslatedString(8500006) +" "+ CommonData.Instance.TranslatedString(8500999);
      	}
      	else if(Rank == 7)
      	{
          	myRankInfo.text = CommonData.Instance.TranslatedString(8500007) +" "+ CommonData.Instance.TranslatedString(8500999);
      	}
      	else if(Rank == 8)
      	{
          	myRankInfo.text = CommonData.Instance.TranslatedString(8500008) +" "+ CommonData.Instance.TranslatedString(8500999);
      	}
      	else if(Rank == 9)
      	{
          	myRankInfo.text = CommonData.Instance.TranslatedString(8500009) +" "+ CommonData.Instance.TranslatedString(8500999);
      	}
      	else if(Rank == 10)
      	{
          	myRankInfo.text = CommonData.Instance.TranslatedString(8500010) +" "+ CommonData.Instance.TranslatedString(8500999);
      	}
      	else if(Rank <=20)
      	{
          	// Ranks 11 to 20 land here, and so does any rank of 0 or below, because the
          	// exact-match checks above cover only 1 to 10. For example, Rank 45 passes the 40 test
          	// and lands in the "<= 50" band (8500014), while anything above 15000 uses 8500030.
          	myRankInfo.text = CommonData.Instance.TranslatedString(8500011) +" "+ CommonData.Instance.TranslatedString(8500999);
      	}
      	else if(Rank <=30)
      	{
          	myRankInfo.text = CommonData.Instance.TranslatedString(8500012) +" "+ CommonData.Instance.TranslatedString(8500999);
      	}
      	else if(Rank <=40)
      	{
          	myRankInfo.text = CommonData.Instance.TranslatedString(8500013) +" "+ CommonData.Instance.TranslatedString(8500999);
      	}
      	else if(Rank <=50)
      	{
          	myRankInfo.text = CommonData.Instance.TranslatedString(8500014) +" "+ CommonData.Instance.TranslatedString(8500999);
      	}
      	else if(Rank <=70)
      	{
          	myRankInfo.text = CommonData.Instance.TranslatedString(8500015) +" "+ CommonData.Instance.TranslatedString(8500999);
      	}
      	else if(Rank <=100)
      	{
          	myRankInfo.text = CommonData.Instance.TranslatedString(8500016) +" "+ CommonData.Instance.TranslatedString(8500999);
      	}
      	else if(Rank <= 200)
      	{
          	myRankInfo.text = CommonData.Instance.TranslatedString(8500017) +" "+ CommonData.Instance.TranslatedString(8500999);
      	}
      	else if(Rank <= 300)
      	{
          	myRankInfo.text = CommonData.Instance.TranslatedString(8500018) +" "+ CommonData.Instance.TranslatedString(8500999);
      	}
      	else if(Rank <= 400)
      	{
          	myRankInfo.text = CommonData.Instance.TranslatedString(8500019) +" "+ CommonData.Instance.TranslatedString(8500999);
      	}
      	else if(Rank <= 500)
      	{
          	myRankInfo.text = CommonData.Instance.TranslatedString(8500020) +" "+ CommonData.Instance.TranslatedString(8500999);
      	}
      	else if(Rank <= 700)
      	{
          	myRankInfo.text = CommonData.Instance.TranslatedString(8500021) +" "+ CommonData.Instance.TranslatedString(8500999);
      	}
      	else if(Rank <= 1000)
      	{
          	myRankInfo.text = CommonData.Instance.TranslatedString(8500022) +" "+ CommonData.Instance.TranslatedString(8500999);
      	}
      	else if(Rank <= 2000)
      	{
          	myRankInfo.text = CommonData.Instance.TranslatedString(8500023) +" "+ CommonData.Instance.TranslatedString(8500999);
      	}
      	else if(Rank <= 3000)
      	{
          	myRankInfo.text = CommonData.Instance.TranslatedString(8500024) +" "+ CommonData.Instance.TranslatedString(8500999);
      	}
      	else if(Rank <= 4000)
      	{
          	myRankInfo.text = CommonData.Instance.TranslatedString(8500025) +" "+ CommonData.Instance.TranslatedString(8500999);
      	}
      	else if(Rank <= 5000)
      	{
          	myRankInfo.text = CommonData.Instance.TranslatedString(8500026) +" "+ CommonData.Instance.TranslatedString(8500999);
      	}
      	else if(Rank <= 7000)
      	{
          	myRankInfo.text = CommonData.Instance.TranslatedString(8500027) +" "+ CommonData.Instance.TranslatedString(8500999);
      	}
      	else if(Rank <= 10000)
      	{
          	myRankInfo.text = CommonData.Instance.TranslatedString(8500028) +" "+ CommonData.Instance.TranslatedString(8500999);
      	}
      	else if(Rank <= 15000)
      	{
          	myRankInfo.text = CommonData.Instance.TranslatedString(8500029) +" "+ CommonData.Instance.TranslatedString(8500999);
      	}
      	else
      	{
          	myRankInfo.text = CommonData.Instance.TranslatedString(8500030) +" "+ CommonData.Instance.TranslatedString(8500999);
      	}
	}
	
	void Reward()
	{
		// The reward entry comes from the RankBattle table for this rank, and each amount is shown
		// as "X " plus its number.
		PvpRewardEntry PvpEntry = CommonData.Instance.PvpRewardTable.GetReward(Pvp.PvpType.RankBattle, Rank);
		
		goldValue.text = "X " + PvpEntry.gold.ToString();
		silverValue.text = "X " + PvpEntry.silver.ToString();
		honorValue.text = "X " + PvpEntry.point.ToString();
			
		string tmpStr = string.Empty;
		// Concatenates rule strings 8501001 to 8501015. For i from 0 to 14, i != 15 is always
		// true, so each line ends with a newline.
		for(int i=0; i <15; i++)
		{
			tmpStr += CommonData.Instance.TranslatedString(8501001 + i) + (i>0 || i!= 15? "\n" : string.Empty);
		}
		
		InfoLabel.text = tmpStr;
	}
	
	
	/// <summary>
	/// Registers the back button under the "rewardRules" course with click routing to OnBtnClicked,
	/// sound and a double-click guard.
	/// </summary>
	private void SetupBtn(GameObject button, string courseNumber)
	{
		MainUIGeneral.AddCourseButton(button, "rewardRules", courseNumber);
		MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(button);
	}
	
	
	/// <summary>
	/// Hides the rule text first so it does not linger while the panel scales down.
	/// </summary>
	void OnBtnClicked(GameObject src)
	{
		if(src == backBtn)
		{
			InfoLabel.enabled = false;
			// Destruction is delayed by the same 0.2 seconds as the shrink tween, so the animation
			// finishes before Leave removes the object.
			TweenScale.Begin(thisObj, 0.2f, Vector3.zero);
			Invoke("Leave", 0.2f);
		
			if(parent != null)
			{
				parent.GetComponent<PvpRankBattlePage>().SetModelObjsStatus(true);
			}
		}
	}
	
	/// <summary>
	/// Destroys the object this script is on.
	/// </summary>
	void Leave()
	{
		Destroy(gameObject);
	}
}
