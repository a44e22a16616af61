using UnityEngine;
using System;
using System.Collections;
using Game;

/// <summary>
/// Milk reward icon: two units at most, with one unit regained every NewMilkTime hours.
/// </summary>
public class MilkItem : MonoBehaviour
{
	public UISprite icon_1;
	public UISprite icon_2;
	public UILabel  label;
	public UISprite back;
	public UISprite point;

	BoxCollider _collider;
	int milkAmount;
	System.DateTimeOffset milfdeadline;
	bool isCoolDown;
	string GetCoolDownTime;
	public static MilkItem Show (GameObject parent, string ObjName,  Vector3 localPosition ,string iconName, int itemNameID, bool isback = false)
	{
		GameObject game = NGUITools.AddChild (parent, Resources.Load ("UILocal/Prefabs/MainMilkItem") as GameObject);
		game.name = ObjName;
	
		game.transform.localPosition = localPosition;


		MilkItem item = game.GetComponent<MilkItem>();

		item.icon_1.spriteName = iconName;
		item.icon_1.MakePixelPerfect ();

		item.icon_2.spriteName = iconName;
		item.icon_2.MakePixelPerfect ();

		item.label.text = CommonData.Instance.TranslatedString (itemNameID);
		return item;
	}
	
	// Use this for initialization
	void Start ()
	{
		OnLoadComplete ();
		ShowData ();
		icon_1.gameObject.transform.localScale = Vector3.one * 0.7f;
		icon_2.gameObject.transform.localScale = Vector3.one * 0.7f;

	}

	public void ShowData()
	{
		milkAmount = PlayerData.Instance.GetAttrValue (Game.PlayerData.PlayerAttr.Kind.Milk, 10 , 0);
		milfdeadline = PlayerData.Instance.GetAttrDeadline(Game.PlayerData.PlayerAttr.Kind.Milk, 10);
		// A negative span means the deadline has passed; the count is kept in whole seconds.
		TimeSpan timeSpan = milfdeadline - ServerTime.Now;
		GetCoolDownTime = ((int)timeSpan.TotalSeconds).ToString ();

		//判断 牛奶领取数量
		int surpasstimes = Convert.ToInt32 (GetCoolDownTime);
		if(surpasstimes<=0){
			// One unit plus one more for each whole NewMilkTime hours past the deadline. Example:
			// with NewMilkTime 1, 7200 s late adds 1+2=3, which is capped to 2.
			int coefficient = (-surpasstimes / (60 * 60)) / CommonData.Instance.GameSettings.NewMilkTime; 
			milkAmount +=1+coefficient;
			if(milkAmount>=2){
				milkAmount = 2;
			}else{
				// Below the cap, the next unit is due NewMilkTime hours after the deadline. Example:
				// with NewMilkTime 1, 30 s late leaves 3570 s to wait.
				GetCoolDownTime =  ((int)timeSpan.TotalSeconds + (60 * 60 * CommonData.Instance.GameSettings.NewMilkTime)).ToString();
			}

		}

		//刷新
		if (milkAmount <= 0) {
				point.enabled = false;
				icon_1.color = new Color (120f / 255f, 120f / 255f, 120f / 255f, 1);
				icon_2.color = new Color (120f / 255f, 120f / 255f, 120f / 255f, 1);
				isCoolDown = true;

		} else if (milkAmount >= 1 && milkAmount < 2) {
			point.enabled = true;
			icon_1.color = Color.white;
			icon_2.color = new Color (120f / 255f, 120f / 255f, 120f / 255f, 1);
			isCoolDown = true;
		} else {				
			point.enabled = true;
			icon_1.color = Color.white;
			icon_2.color = Color.white;
			isCoolDown = false;
		}
		StopCoroutine ("TimeCoolDown");
		StartCoroutine ("TimeCoolDown");

	}

	private IEnumerator TimeCoolDown()
	{
			int CoolTime = 0;
			int times = 0;
			if (GetCoolDownTime == "0") {
					CoolTime = 0;
			} else {
					times = Convert.ToInt32 (GetCoolDownTime);
					CoolTime = times;
			}
			// Counts down once per second; when it reaches zero one unit is added.
			while (CoolTime-- > 0) {
					int timeLeft = CoolTime;
					int seconds = timeLeft % 60;
					int minutes = (timeLeft / 60) % 60;
					int hour = (timeLeft / 60 / 60) % 24;
		
					yield return new WaitForSeconds (1);
			}
		
			if (CoolTime <= 0) {
				milkAmount += 1;
				if(milkAmount >= 1 && milkAmount < 2 ){
					// Still below the cap, so the NewMilkTime countdown restarts for the next unit.
					GetCoolDownTime = (60 * 60 * CommonData.Instance.GameSettings.NewMilkTime).ToString();
					point.enabled = true;
					icon_1.color = Color.white;
					returnTimes();
				}else if(milkAmount >= 2 ){
					GetCoolDownTime="0";
					point.enabled = true;
					icon_1.color = Color.white;
					icon_2.color = Color.white;
				}
			}
		
	}


	void returnTimes(){
		
		// Stopping by name before restarting keeps only one countdown running.
		StopCoroutine ("TimeCoolDown");
		StartCoroutine ("TimeCoolDown");
	}
	
	void OnLoadError (int index, string error)
	{
		Debug.LogWarning ("PrepaidGiftButton Load SFX Error!");
	}
	
	void OnLoadComplete ()
	{
		// Gives the widget a 120x80 centered box collider so it receives clicks.
		NGUITools.AddWidgetCollider (gameObject);
		_collider = GetComponent<BoxCollider> ();
		_collider.center = new Vector3 (0, 0, 0);
		_collider.size = new Vector3 (120, 80, 1);
	}
	
	void OnDestroy ()
	{
		MRelease.ClearAllObjectPoint (this);
	}
}
