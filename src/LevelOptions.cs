/*
 * Setting LevelGroup shows the group's name only when the player's entry check returns OK. A null
 * group or any other result hides this object.
 */
using UnityEngine;
using Game;

public class LevelOptions : MonoBehaviour {
	public UILabel Name;
	private LevelGroup levelGroup;
	public LevelGroup LevelGroup
	{
		get{return levelGroup;}
		set{levelGroup = value;
			if(levelGroup == null)
			{
				gameObject.SetActive(false);
			}
			else
			{
				EnterLevelResult result;
				PlayerData.Instance.EnterLevelGroupCheck(levelGroup.Info, out result);
				if(result== EnterLevelResult.OK)
				{
					Name.text = levelGroup.Info.Name;
				}
				else
				{
					gameObject.SetActive(false);
				}
			}
		}
	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
