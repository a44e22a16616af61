/*
 * On Awake, replaces the attached UILabel's text with the translated string for contentID, taken
 * from TranslatedLocalString when localContent is set and from TranslatedString otherwise.
 */
using UnityEngine;

using MiniJSON;

public class UIContent : MonoBehaviour
{
    public int contentID = -1;
    public bool localContent = false;
    

    void Awake()
    {
        // The default contentID of -1 leaves the label untouched.
        if (CommonData.Instance == null || GetComponent<UILabel>() == null || contentID == -1)
            return;


        if (localContent == false)
        {
            GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(contentID);
        }
        else if (localContent == true)
        {
            GetComponent<UILabel>().text = CommonData.Instance.TranslatedLocalString(contentID);
        }
    }
}
