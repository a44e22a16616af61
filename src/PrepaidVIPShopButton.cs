/*
 * Shows a VIP-shop button under an NGUI parent and fills it in once its asset arrives. Show
 * creates the child object and stores the text and quest type. Start then queues a single
 * asset-bundle load through ABAssetModel. OnLoadComplete adds the loaded prefab as a child, gives
 * the root an 80x80 collider centred on it, and sets the prefab's label to a translated string. On
 * a load error only a warning is logged, so the button stays empty and has no collider.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrepaidVIPShopButton : MonoBehaviour {
	private GameObject _VIPShop;
	private BoxCollider _collider;
	public string text = string.Empty;
	public int QuestType;
	private ABAssetModel assetModel;
	
	public static PrepaidVIPShopButton Show(GameObject parent, Vector3 localPosition, int type, string text = "") {
		GameObject go = NGUITools.AddChild(parent);
		go.name = "PrepaidVIPShopButton";
		go.transform.localPosition = localPosition;
		PrepaidVIPShopButton shop = go.AddComponent<PrepaidVIPShopButton>();
		shop.text = text;
		shop.QuestType = type;
		return shop;
	}
	
	void Start(){
		SetupItems();
	}
	
	private void SetupItems(){
		List<string> taskList = new List<string>();
		taskList.Add("UILocal/SFX/VIPShop");
		
		assetModel = new ABAssetModel();
		ABAssetModel.Listener listener = new ABAssetModel.Listener();
		listener.onLoadError = new ABAssetModel.Listener.FnErrorHandler(OnLoadError);
		listener.onLoadComplete = new ABAssetModel.Listener.FnCompleteHandler(OnLoadComplete);
		assetModel.InceptTask(taskList, listener, false);
	}
	
	private void OnLoadError(int index, string error){
		Debug.LogWarning("PrepaidVIPShopButton Load SFX Error!");
	}
	
	/// <summary>
	/// GetAsset has to run before assetModel is set to null at the end of this method. After that
	/// the model can't be queried again.
	/// </summary>
	private void OnLoadComplete(int index){
		_VIPShop = NGUITools.AddChild(gameObject, assetModel.GetAsset("UILocal/SFX/VIPShop") as GameObject);
		
		NGUITools.AddWidgetCollider(gameObject);
		
		_collider = gameObject.GetComponent<BoxCollider>();
		_collider.center = new Vector3(0, 0, 0);
		_collider.size = new Vector3(80, 80, 1);
		
		// GetComponentInChildren takes the first UILabel found anywhere inside the loaded prefab,
		// so the prefab is expected to hold the label to translate.
		UILabel lb = _VIPShop.GetComponentInChildren<UILabel>();
		lb.text = CommonData.Instance.TranslatedString(5063132);
		assetModel = null;
	}
	
	void OnDestroy(){
		MRelease.ClearAllObjectPoint(this);	
	}
}
