/*
 * Moves this object and all its children to the PCName layer, then sizes the background at 90
 * units per child of content, so 4 children give a width of 360, and asks the UIGrid to lay them
 * out again.
 */
using UnityEngine;

public class HousingObj : MonoBehaviour {

	public UISprite backgroud;
	public GameObject content;

	public void UpdateBackGroud() {

		this.gameObject.layer = LayerMask.NameToLayer("PCName");

		// Passing true also reaches inactive children.
		Transform[] childTransforms = gameObject.GetComponentsInChildren<Transform>(true);
		foreach(Transform childTransform in childTransforms) {
			childTransform.gameObject.layer = gameObject.layer;
		}

		int itemCounts = content.transform.childCount;
		backgroud.width = 90 * itemCounts;

		content.GetComponent<UIGrid>().repositionNow = true;
	}

	void Start () {
		UpdateBackGroud();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
