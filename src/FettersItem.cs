/*
 * Shows a tip for a friend-skill bonus icon in a scroll list. ShowFetterItem must run first to
 * copy the entry's gain types, values and tip index into fields. A press then schedules
 * CreateFettersTip after 0.15 seconds, which builds the tip only if no drag or release came in
 * between; releasing destroys the tip.
 */
using UnityEngine;

public class FettersItem : MonoBehaviour
{
	private int change = 1;
	private int fettersType = 0;
	private int fettersType_2 = 0;
	private int fettersValue = 0;
	private int fettersValue_2 = 0;
	private int fettersName = 0;
	/// <summary>
	/// Indexed by gain type, and index 0 holds no text.
	/// </summary>
	private string[] typeString = {"",CommonData.Instance.TranslatedString(5000371),
		CommonData.Instance.TranslatedString(5000373),CommonData.Instance.TranslatedString(5000374),CommonData.Instance.TranslatedString(5000372)};
	public GameObject parent;
	private string[] SpriteName = {"","Quest_h02","Quest_h01","Quest_h03","Quest_h04"};
	private string Skill_2 = "";//空
	private GameObject scrollObj;
	private GameObject tipObj;
	
	private bool isDragging = false;

	public void ShowFetterItem (FriendSkillTableEntry friendSkill) 
	{
		fettersType = friendSkill.m_GainType0;
		fettersType_2 = friendSkill.m_GainType1;
		// The gain type indexes SpriteName directly, so it must lie in 0 to 4 or this throws.
		gameObject.GetComponentInChildren<UISprite>().spriteName = SpriteName[fettersType];
		fettersValue = friendSkill.m_GainValue0;
		fettersValue_2 = friendSkill.m_GainValue1;
		fettersName = friendSkill.m_Tip;	
	}
	
	void Start () 
	{
	
	}
	void Update () 
	{
	}
	void OnPress(bool isPress)
	{
		// Cleared on each press so the delayed tip can appear; a drag or the release sets it
		// again, which makes the pending CreateFettersTip do nothing.
		isDragging = false;
		if (isPress)
		{
			Invoke("CreateFettersTip",0.15f);
		}
		else
		{
			isDragging = true;
			DestroyTip();
		}
	}

	void OnDrag (Vector2 delta)
	{
		isDragging = true;
	}

	void CreateFettersTip()
	{
		if (parent.GetComponent<ScrollPanel>()!=null&&!isDragging)		
		{
			// List dragging stays off while the tip shows, and DestroyTip turns it back on.
			gameObject.GetComponent<UIDragScrollView>().enabled = false;
			scrollObj = parent.GetComponent<ScrollPanel>().ObjParent;
			// Only one tip exists at a time, found by its instantiated name.
			if (GameObject.Find("FetterLabelTip(Clone)")==null)
			{			
				GameObject obj = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/FetterLabelTip") as GameObject);
				tipObj = obj;
				tipObj.layer = LayerMask.NameToLayer("PCName");
				foreach (Transform child in tipObj.GetComponentsInChildren<Transform>(true))
				{
					child.gameObject.layer = tipObj.layer;			
				}
				if (fettersType_2 == 0)
				{
					Skill_2 = "";
				}
				else
				{
					// A second gain line is added only for a nonzero second gain type.
					Skill_2 = "\n[1AFF00]"+typeString[fettersType_2]+fettersValue_2+"%[-]";
				}
				
				tipObj.GetComponentInChildren<UILabel>().text = CommonData.Instance.FriendSkillTipTable.Data[fettersName].m_Tip + "\n[1AFF00]"+typeString[fettersType]+fettersValue+"%[-]"+Skill_2;
				
				// The background is sized after the label text is set, so it fits that text.
				tipObj.GetComponentInChildren<UISprite>().height = tipObj.GetComponentInChildren<UILabel>().height + 10;
				tipObj.GetComponentInChildren<UISprite>().width = tipObj.GetComponentInChildren<UILabel>().width + 15;
				
				// The y position sums the item, parent and scroll container offsets so the tip
				// lines up with this item after scrolling.
				tipObj.transform.localPosition = new Vector3( 
				                                             -tipObj.GetComponentInChildren<UISprite>().width, 
				                                             change * ( gameObject.transform.localPosition.y +
				          			                  			parent.transform.localPosition.y + 
				          			                  			scrollObj.transform.localPosition.y - 
				                                                          ( tipObj.GetComponentInChildren<UISprite>().height / 2 -45)),
				                                             0);							
			}
		}
	}
	
	void DestroyTip()
	{
		// Runs on every release, even when no tip was built.
		gameObject.GetComponent<UIDragScrollView>().enabled = true;
		if( tipObj != null)
		{
			Destroy(tipObj);	
		}
	}
}
