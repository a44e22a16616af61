using UnityEngine;
using Game;

/// <summary>

/// 用來獲取複合式活動牌組的資訊

/// </summary>

public class ComplexActivityItem : MonoBehaviour {

	public UITexture icon;              //Icon素材
	public UISprite iconFrame;			//Icon 框
	public UISprite sfx;                // 閃光
	public UISprite stater;				// 成就星星
	public UILabel itemName;            // Icon的標籤
	public UILabel itemAdLabel;

	//未開顯示板
	public GameObject notOpenBoard;
	public GameObject iconSpecial;  //附加的图

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
