/*
 * Lets a scene object take part in a course flow run by the CourseManager singleton: it registers
 * itself on Start, unregisters on destroy, and reports presses through NextStep. Each manager call
 * is skipped when no instance exists.
 */
using UnityEngine;

public class CourseButton : MonoBehaviour, CourseManager.CourseComponent
{
    public string catagory;
    public string number;

	public string ID
	{
		get
		{
			// For example, catagory "A" and number "3" give ID "A_3".
			return catagory + "_" + number;
		}
	}

	public void Enable(bool enable)
	{
        try
        {
            // Only the BoxCollider is toggled; an object without one is left unchanged.
            if ( GetComponent<BoxCollider>() != null ) 
                GetComponent<BoxCollider>().enabled = enable;
        }
        catch (System.NullReferenceException e)
        {
            Debug.LogError(string.Format("Cannot get component UIImageButton ({0})\n{1}", name, e.Message));
        }
	}
	
	public GameObject Target
	{
		get
		{
			return gameObject;
		}
	}
	
	void Start()
	{
        if (CourseManager.Instance != null)
        {
            CourseManager.Instance.RegisterComponent(this);
        }
    }
	
	void OnDestroy()
	{
        if (CourseManager.Instance != null)
        {
            CourseManager.Instance.RemoveComponent(this);
        }
    }

    public void OnButtonPressed()
    {
        if (CourseManager.Instance != null)
        {
            CourseManager.Instance.NextStep(this);
        }
    }
}
