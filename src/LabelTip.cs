/*
 * Shows a tooltip after a press is held 0.3 seconds without dragging, and removes it on release.
 * OnPress schedules CreateTip, while OnDrag or a release sets isDragging so a pending CreateTip
 * does nothing. CreateTip adds a prefab under parent, disables drag-scrolling while it shows and
 * places it through RealPostion. DestroyTip turns scrolling back on. RealPostion reads scrollObj
 * and tipObj, which CreateTip assigns first.
 */
using UnityEngine;

public class LabelTip : MonoBehaviour
{

	public string tipInfo ;


	public GameObject parent ;
	private GameObject scrollObj;
	private GameObject tipObj;

	private bool isDragging = false ;

	private int change = 1 ;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}


	/// <summary>
	/// Scales screen pixels by activeHeight over Screen.height and rounds up; a 1920x1080 screen
	/// with activeHeight 720 gives 1280 by 720.
	/// </summary>
	public Vector2 GetGameeScreenSize()
	{
		UIRoot root = GameObject.Find ("UI Root (2D)").GetComponent<UIRoot>() ;
		float WidthToHeightRatio = root.activeHeight / (float)(Screen.height);
		Vector2 size ;
		size.x= Mathf.Ceil (Screen.width * WidthToHeightRatio );
		size.y  = Mathf.Ceil (Screen.height * WidthToHeightRatio );
		
		Debug.Log("size.x : " + size.x);
		Debug.Log("size.y : " + size.y);
		
		return size ;
	}


	void OnPress (bool isPress)
	{
		// Each new press clears the flag, so only drags or a release after this press block the
		// tip.
		isDragging = false ;
		if(isPress)
		{
			Invoke ("CreateTip" ,0.3f);
		}
		else
		{
			isDragging = true ;

			DestroyTip();

		}
	}


	void OnDrag (Vector2 delta)
	{
		isDragging = true ;
	}


	void CreateTip()
	{
		if(parent.GetComponent<ScrollPanel>() != null && !isDragging)
		{
			gameObject.GetComponent<UIDragScrollView>().enabled = false ;

			scrollObj = parent.GetComponent<ScrollPanel>().ObjParent ;
			GameObject instance = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/LabelTip") as GameObject);
			tipObj = instance ;


			RealPostion() ;

			tipObj.GetComponentInChildren <UILabel >().text = tipInfo ;
			// Places the tip above the object: half the collider height plus half the sprite
			// height, with z at -200.
			tipObj.transform.localPosition = new Vector3(RealPostion(),gameObject.transform.localPosition.y  + gameObject.GetComponent<BoxCollider>().size.y /2 + tipObj.GetComponentInChildren <UISprite>().height/2 ,-200) ;
			// The background sprite is fitted to the label height plus 10 after positioning.
			tipObj.GetComponentInChildren <UISprite>().height = tipObj.GetComponentInChildren <UILabel>().height + 10 ;
		}


	}


	void DestroyTip()
	{
		gameObject.GetComponent<UIDragScrollView>().enabled = true;
		if(tipObj != null)
		{
			Destroy(tipObj)  ;	
		}
	}


	public float RealPostion()
	{
		// The summed local x of object, parent and scroll container chooses the side: change is -1
		// left of zero, else 1.
		if(gameObject.transform.localPosition.x + parent.transform.localPosition.x + scrollObj.transform.localPosition.x < 0)
		{
			change = -1 ;
		}
		else
		{
			change = 1 ;
		}

		float tempy = change * (gameObject.transform.localPosition.x + parent.transform.localPosition.x + scrollObj.transform.localPosition.x + change *tipObj.GetComponentInChildren <UISprite>().width/2);

		// If the tip's outer edge passes half the screen width, it is shifted back by the
		// overflow: half width 640 and tempy 700 give object plus scroll x minus 60, then plus 50.
		if(GetGameeScreenSize().x /2 - tempy < 0)
		{
			tempy = gameObject.transform.localPosition.x + scrollObj.transform.localPosition.x + change * (GetGameeScreenSize().x /2 - tempy );
		}
		else
		{
			tempy = gameObject.transform.localPosition.x + scrollObj.transform.localPosition.x;
		}

		return tempy + 50;
	}
}
