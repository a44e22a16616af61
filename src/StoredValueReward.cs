/*
 * Creates a reward marker under a given parent: Show adds a child object carrying this component,
 * and on Start it instantiates an effect prefab from Resources, sets the prefab's label to a
 * translated string and gives the object a fixed-size collider.
 */
using UnityEngine;

public class StoredValueReward : MonoBehaviour {

	public string TimeRewardTime = string.Empty;
	
	private GameObject _giftSFX;
	private BoxCollider _collider;
	
	public string text = string.Empty;
	
	public static StoredValueReward Show(GameObject parent, Vector3 localPosition, string text = "")
	{
		GameObject go = NGUITools.AddChild(parent);
		go.name = "003";
		go.transform.localPosition = localPosition;
		
		StoredValueReward label = go.AddComponent<StoredValueReward>();
		label.text = text;
		return label;
	}

	// Use this for initialization
	void Start () 
	{
		OnLoadComplete();
	}
	
	private void OnLoadError(int index, string error)
	{
		Debug.LogWarning("PrepaidGiftButton Load SFX Error!");
	}

	private ABAssetModel assetModel;
	private int QuestID;

	private void OnLoadComplete() 
	{
		_giftSFX = NGUITools.AddChild(gameObject, Resources.Load("UILocal/SFX/StoredValueReward") as GameObject);
		_giftSFX.gameObject.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5066213);
		NGUITools.AddWidgetCollider(gameObject);
		
		// This must run after AddWidgetCollider, which adds the BoxCollider fetched here; its
		// bounds are then replaced by a fixed 120 by 80 box centered on the object.
		_collider = GetComponent<BoxCollider>();
		_collider.center = new Vector3(0.0f, 0.0f, 0.0f);
		_collider.size = new Vector3(120f, 80f, 1.0f);
	}
	
	private void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
	
}
