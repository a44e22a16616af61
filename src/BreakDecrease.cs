/*
 * Forwards press and release of a decrease button to the backpack page component on parent.
 * pageType picks the page: 1 weapon, 2 item, 3 fragment.
 */
using UnityEngine;
using Game;

public class BreakDecrease : MonoBehaviour
{
	private int chooseCount;

	private float PressTime = 0f;
    public bool increasePressed = false;

    public GameObject parent = null;

    public int pageType = 0;
    //1:weapon pageType  2:item pageType

	// Use this for initialization
	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {

	}

    /// <summary>
    /// Sets BtnPressed and the nearest parent CardButton on the chosen page. Only the item page
    /// also gets isDecrease. parent must hold the matching component, and any other pageType only
    /// logs.
    /// </summary>
    private void OnPress(bool isPress)
    {
        if (pageType == 1) {
            WeaponBackpackPage wbp = parent.GetComponent<WeaponBackpackPage>();
            wbp.BtnPressed = isPress;
            wbp.onPressCardBtn = gameObject.transform.GetComponentInParent<CardButton>();
        } else if (pageType == 2) {
            ItemBackpackPage wbp = parent.GetComponent<ItemBackpackPage>();
            wbp.BtnPressed = isPress;
            wbp.isDecrease = isPress;
            wbp.onPressCardBtn = gameObject.transform.GetComponentInParent<CardButton>();
        } else if (pageType == 3) {
            FragmentBackpackPage wbp = parent.GetComponent<FragmentBackpackPage>();
            wbp.BtnPressed = isPress;
            wbp.onPressCardBtn = gameObject.transform.GetComponentInParent<CardButton>();
        } else {
            Debug.Log("no pageType!!!");
        }
    }


}
