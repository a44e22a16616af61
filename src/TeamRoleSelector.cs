/*
 * Turns target markers on or off, either all together (all are hidden at Start) or one at a time
 * by tutorial step, and removes the tutorial arrow when the current step calls for it.
 */
using UnityEngine;

public class TeamRoleSelector : MonoBehaviour {

    public GameObject[] TargetArray;
	public UISprite[]SpriteArray;
    // Use this for initialization
    void Start()
    {
        if (TargetArray.Length > 0)
            TargetEnable(false);
    }
    public void TargetEnable(bool b)
    {
        if (TargetArray.Length > 0)
        {
            for (int i = 0; i < TargetArray.Length; ++i)
            {
                TargetArray[i].SetActive(b);
                   
             }
        }
    }
	
	public void CourseTargetEnable(bool b,int step)
	{
		// Steps start at 7, so step 9 maps to index 2; the result must be a valid index into both
		// arrays.
		step -= 7;
		if (TargetArray.Length > 0)
		{
			TargetArray[step].SetActive(b);
			SpriteArray[step].enabled = b;
		}
		// The arrow is removed only while a course step is set and its special event is not 7.
		if(CourseManager.Step != string.Empty && CourseManager.Instance.stepData.m_specialEvent != 7)
		{
			GameObject go = GameObject.Find("Arrow_Group(Clone)");
			if(go != null)
			{
				Destroy(go);
			}
		}
	}
    // Update is called once per frame
    void Update()
    {

    }
}
