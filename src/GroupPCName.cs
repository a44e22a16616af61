/*
 * Fills one row of a group list with a card's level, name, camp sprite and star bar, and can hook
 * a delete button to a callback the caller supplies. ShowPCNameInfo sets the labels and then calls
 * ShowStar, which destroys any rank bar made by an earlier call before making a new one, so
 * repeated calls keep a single bar. Delete records the row number and replaces the button's click
 * handlers.
 */
using Game;
using System;
using UnityEngine;

public class GroupPCName : MonoBehaviour
{
    public UILabel Level;
    public UILabel Name;
    public UISprite Type;
    public GameObject DeleteModel;
    public int Number;

    private GameObject Rank;
    /// <summary>
    /// Indexed by card.Info.Camp in ShowPCNameInfo, so Camp must be 0 to 4; any other value throws
    /// IndexOutOfRangeException.
    /// </summary>
    private String[] typeName =  { "", "k02_p19_1", "k02_p20_1", "k02_p21_1", "k02_p18_1" };


    public GroupPCName()
    {
    }

    public void ShowPCNameInfo(Card card)
    {
        // The translated prefix is joined directly to the level number, with no separator added
        // here.
        Level.text = CommonData.Instance.TranslatedString(5000214) + card.Level;

        // Indexed by card.Info.Quality, so Quality must be 0 to 5. The array is rebuilt on every
        // call.
        Color[] QualityColor =
        {
            new Color(1, 1, 1),
            new Color(0, (float)0.9019608, 0),
            new Color(0, (float)0.5882353, 1),
            new Color(1, (float)0.43137255, 1),
            new Color((float)0.98039216, 1, 0),
            new Color(1, (float)0.7058824, 0)
        };

        Name.text = card.Info.Name;
        Name.color = QualityColor[card.Info.Quality];

        Type.spriteName = typeName[card.Info.Camp];

        ShowStar(card.Star);
    }   

    /// <summary>
    /// Number is stored so the caller can tell which row was chosen. The click list is cleared
    /// before the callback is added, so calling Delete again replaces the handler rather than
    /// stacking a second one.
    /// </summary>
    public void Delete(int number, EventDelegate.Callback callback)
    {
        Number = number;

        SetupBtn(DeleteModel, "DeleteModel");
        UIButton delBtn = DeleteModel.GetComponent<UIButton>();
        delBtn.onClick.Clear();
        EventDelegate.Add(delBtn.onClick, callback);
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Registers the button as a course button under "GroupPCName" and gives it the agree click
    /// sound.
    /// </summary>
    private void SetupBtn(GameObject button, string courseNumber)
    {
        MainUIGeneral.AddCourseButton(button, "GroupPCName", (courseNumber));
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
    }

    private void ShowStar(int star)
    {
        // Destroy is deferred to the end of the frame, but the field is reassigned right away, so
        // the old bar can never be reused.
        if (Rank != null)
        {
            UnityEngine.Object.Destroy(Rank);
        }

        Rank = UnityEngine.Object.Instantiate(Resources.Load("UILocal/Prefabs/GroupRank")) as GameObject;
        Rank.transform.parent = this.gameObject.transform;
        // Puts the bar to the right of the Level label: x is the label's x plus its width plus 20,
        // and y is raised by 7. For example, a label at x=100 with width 60 gives x=180.
        Rank.transform.localPosition = new Vector3(Level.transform.localPosition.x + Level.width + 20.0f, Level.transform.localPosition.y + 7, 0);
        Rank.transform.localScale = Vector3.one;
        Rank.GetComponent<RankBar>().ShowRankBar(star, 10);
    }

}
