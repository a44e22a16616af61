/*
 * A clickable item with an icon, a name label and a toggleable fire effect. On Start it adds a
 * fixed 120 by 80 collider centred on the object.
 */
using UnityEngine;
using Game;
public class STBItem : MonoBehaviour
{
	public UITexture icon;
	public UILabel name;
	public GameObject fireSFX;
	
	private BoxCollider _collider;
	
	// Use this for initialization
	void Start ()
	{
		OnLoadComplete();
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	public void SetOnFire(bool showFire)
	{
		if(showFire)
		{
			fireSFX.SetActive(true);
		}
		else
		{
			fireSFX.SetActive(false);
		}
	}
	
	void OnLoadComplete()
	{
		// Any collider already sized by NGUI is overridden with fixed dimensions below.
		NGUITools.AddWidgetCollider(gameObject);
		_collider = GetComponent<BoxCollider>();
		_collider.center = new Vector3(0f , 0f , 0f);
		_collider.size = new Vector3(120, 80 , 1);		
	}
	
	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
}
