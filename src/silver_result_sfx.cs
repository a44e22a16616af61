/*
 * Result popup with a text label and a count label; once couldDestroy is true, any press on it
 * destroys it.
 */
using UnityEngine;

public class silver_result_sfx : MonoBehaviour
{
    public UILabel Label;
    public UILabel countLabel;
    public bool couldDestroy;

    void OnPress(bool isPress)
    {
        if (couldDestroy)
        {
            Destroy(this.gameObject);
        }
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
