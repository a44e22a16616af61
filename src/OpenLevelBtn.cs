/*
 * Fills a level-unlock button: the title is the translated OpenlevelTable entry for id, and the
 * label shows that entry's level unless isMax, which blanks it and moves the title to its parent's
 * origin.
 */
using UnityEngine;

public class OpenLevelBtn : MonoBehaviour {

    public UILabel tilte;
    public UILabel OpenLevelLabel;
    public GameObject sfx;

    public void Show(int id, bool isMax = false)
	{
        tilte.text = (CommonData.Instance).TranslatedString((CommonData.Instance).OpenlevelTable.Data[id].Title);
        OpenLevelLabel.text = !isMax ? string.Format(MainUIGeneral.FormatString(5066200), CommonData.Instance.OpenlevelTable.Data[id].Level) : string.Empty;

        if (isMax)
        {
            tilte.gameObject.transform.localPosition = Vector3.zero;
        }
    }
	// Use this for initialization
	void Start () {
	
	}

    // Update is called once per frame
    void Update()
    {
    }
}
