/*
 * Shows a short text tip, sizes its background sprite to the label plus padding, and destroys the
 * tip's game object after a delay. The overloads differ only in the delay, which defaults to 1.5
 * seconds, and in whether they move the tip first.
 */
using UnityEngine;
using Game;

public class AllTip : MonoBehaviour {
    public UILabel InfoLabel;
    public UISprite BackSprite;

    public void ShowTip(string info) {
        InfoLabel.text = info;
        // The padding keeps the background larger than the text: a 100×20 label gives a 130×45
        // sprite.
        BackSprite.width = InfoLabel.width + 30;
        BackSprite.height = InfoLabel.height + 25;
        // Invoke finds DestoryTip by its name string, so renaming that method breaks the timed
        // removal.
        Invoke("DestoryTip", 1.5f);
    }

    public void ShowTip(string info, float waitingSec) {
        InfoLabel.text = info;
        BackSprite.width = InfoLabel.width + 30;
        BackSprite.height = InfoLabel.height + 25;
        Invoke("DestoryTip", waitingSec);
    }

    public void ShowTip(string info, float waitingSec, Vector3 pos) {
        InfoLabel.text = info;
        BackSprite.width = InfoLabel.width + 30;
        BackSprite.height = InfoLabel.height + 25;

        this.gameObject.transform.localPosition = pos;

        Invoke("DestoryTip", waitingSec);
    }

    public void UpdateTipLabel(string s) {
        InfoLabel.text = s;
        BackSprite.width = InfoLabel.width + 30;
        BackSprite.height = InfoLabel.height + 25;
        // Empty text hides the background instead of leaving an empty padded box.
        if (InfoLabel.text == string.Empty) {
            BackSprite.enabled = false;
        }
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void DestoryTip() {
        Destroy(this.gameObject);
    }
}
