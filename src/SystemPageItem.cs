/*
 * Shows one entry of a system page list: assigning an ItemData through Sprite sets the background
 * sprite to its texture and resizes it, and assigning through Data sets the label to the
 * translated text for its labelID.
 */
using UnityEngine;

public class SystemPageItem : MonoBehaviour {

	//=== values in user ===
	private SystemPage.ItemData itemData = null;
	
	//=== Call Unity setting here ===
	// -- buttons --
	[SerializeField]
	UILabel label = null;
	
	[SerializeField]
	UISprite  backSprite = null;
	
	[SerializeField]
	UIImageButton button = null;
	
	//=== Fill data area ===
	public UIImageButton Button {
		set { button = value; }
		get { return button; }
	}

	public SystemPage.ItemData Sprite {
		set { itemData = value;
			backSprite.spriteName = itemData.textureName;
			backSprite.MakePixelPerfect();
		}
		get { return itemData; }
	}
	
	public SystemPage.ItemData Data {
		
		// Both setters write the same itemData field, so whichever ran last decides what both
		// getters return.
		set { itemData = value; 
			label.text = CommonData.Instance.TranslatedString(itemData.labelID);
			
			}
		get { return itemData; }
	}
	
	void Start() {
	
	}

    void OnDestroy()
    {
        itemData = null;
        label = null;
        button = null;
        backSprite = null;
    }
}
