/*
 * Makes a scroll panel a training component: its ID is catagory and number joined by an
 * underscore, and Enable toggles its BoxCollider when one exists. It registers with the manager in
 * Start and deregisters in OnDestroy.
 */
using UnityEngine;

public class CourseScrollPanel : MonoBehaviour, CourseManager.CourseComponent
{
    public string catagory;
    public string number;
    public string ID
    {
        get
        {
            // Example: catagory "Card" and number "3" give "Card_3".
            return catagory + "_" + number;
        }
    }

    public void Enable(bool enable)
    {
        try
        {
            if (GetComponent<BoxCollider>() != null)
                GetComponent<BoxCollider>().enabled = enable;
        }
        catch (System.NullReferenceException e)
        {
            Debug.LogError("Cannot get component UIImageButton (" + name + ")\n" + e.Message);
        }
    }

    public GameObject Target
    {
        get
        {
            return this.gameObject;
        }
    }

    void Start()
    {
        // Registration is skipped if no manager exists when this Start runs.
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
}
