/*
 * Forwards press and release of an increase button to the backpack page component on parent,
 * chosen by pageType (1 weapon, 2 item, 3 fragment).
 */
using UnityEngine;
using Game;

public class BreakIncrease : MonoBehaviour
{
	private int chooseCount;

	private float PressTime = 0f;
    public bool increasePressed = false;

    public GameObject parent = null;
    public GameObject BreakDecrease = null;
    public int pageType = 0;

	// Use this for initialization
	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {

	}

    /// <summary>
    /// Sets BtnPressed and the CardButton on this same object. The item and fragment pages also get
    /// isIncrease. parent must hold the matching component, and any other pageType only logs.
    /// </summary>
    private void OnPress(bool isPress)
    {
        if (pageType == 1) {
            WeaponBackpackPage wbp = parent.GetComponent<WeaponBackpackPage>();
            wbp.BtnPressed = isPress;
            wbp.onPressCardBtn = gameObject.GetComponent<CardButton>();

        } else if (pageType == 2) {
            ItemBackpackPage wbp = parent.GetComponent<ItemBackpackPage>();
            wbp.BtnPressed = isPress;
            wbp.isIncrease = isPress;
            wbp.onPressCardBtn = gameObject.GetComponent<CardButton>();
        } else if (pageType == 3) {
            FragmentBackpackPage wbp = parent.GetComponent<FragmentBackpackPage>();
            wbp.BtnPressed = isPress;
            wbp.isIncrease = isPress;
            wbp.onPressCardBtn = gameObject.GetComponent<CardButton>();
        } else {
            Debug.Log("no pageType!!!");
        }
    }

}
