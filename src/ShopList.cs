/*
 * Builds the shop-selection popup. It fills a scroll panel with one icon per entry of
 * ShopManager's ShopList, giving each icon the sprite, translated name and shop name found at the
 * same index in ShopManager's parallel lists, plus a reference to this popup. The cancel button
 * destroys the popup.
 */
using UnityEngine;

public class ShopList : MonoBehaviour
{
	public ScrollPanel scrollPanel;
	public UILabel title;
	public UIButton cancelBtn;
	
	//紀錄目前在哪一頁
	public int nowPage;
	//當前是哪個店家
	public string nowPageName;
	
	public void init() {
		title.text = CommonData.Instance.TranslatedString(5002701);
		
		// The panel is sized from ShopList.Count, and the loop below indexes ShopList,
		// ShopList_spriteName and ShopList_contentID by child index, so
		// ShopManager.GetAvailableShop must have filled all three before init runs.
		scrollPanel.init(ShopManager.Instance.ShopList.Count, Resources.Load("UILocal/Prefabs/ShopListIcon") as GameObject,UIScrollView.Movement.Vertical,true,false);
		for(int i=0;i<scrollPanel.ScrollObjChild.Count;i++) {
			scrollPanel.ScrollObjChild[i].GetComponent<ShopListIcon>().IconSprite.spriteName = ShopManager.Instance.ShopList_spriteName[i];
			// Only the second icon gets a ChangeSpriteCN component, pointed at that icon's own
			// sprite.
			if(i==1) {
				ChangeSpriteCN newChangeCN = scrollPanel.ScrollObjChild[i].GetComponent<ShopListIcon>().IconSprite.gameObject.AddComponent<ChangeSpriteCN>();
				newChangeCN.m_sprite = scrollPanel.ScrollObjChild[i].GetComponent<ShopListIcon>().IconSprite;
			}
			scrollPanel.ScrollObjChild[i].GetComponent<ShopListIcon>().NameLabel.text = CommonData.Instance.TranslatedString(ShopManager.Instance.ShopList_contentID[i]);
			scrollPanel.ScrollObjChild[i].GetComponent<ShopListIcon>().ShopName = ShopManager.Instance.ShopList[i];
			
			// ShopListIcon spawns its locked-shop tips under this object, so parent must be set
			// before any click.
			scrollPanel.ScrollObjChild[i].GetComponent<ShopListIcon>().parent = this.gameObject;
			scrollPanel.ScrollObjChild[i].transform.localPosition = Vector3.back*50;
			scrollPanel.ScrollObjChild[i].layer = LayerMask.NameToLayer("Default");
			// GetComponentsInChildren also returns the icon's own transform, so this loop sets the
			// root as well as every active child.
			var objChild = scrollPanel.ScrollObjChild[i].GetComponentsInChildren<Transform>();
			for(int j=0;j<objChild.Length;j++){
				objChild[j].gameObject.layer = LayerMask.NameToLayer("Default");
			}
		}
		
		EventDelegate.Add(cancelBtn.onClick, OnCancelBtn);
	}
	public void OnCancelBtn() {
		Destroy(gameObject);
	}
}
