/*
 * Shows an info pop-up with a translated title and either translated or given body text, closed by
 * a back button. With isCamera set, the first ShowInfo turns off the top frame's model and name
 * cameras, and OnBackClick turns them back on. OnBackClick scales the pop-up to zero and destroys
 * it after 10 frames.
 */
using UnityEngine;

public class PageQAInfo : MonoBehaviour {

    public UILabel titleLabel;
    public UILabel InfoLabel;

    public GameObject BackBtn;


	/// <summary>
	/// Remembers whether the cameras were turned off; the string overload leaves it unchanged.
	/// </summary>
	bool cameraType = false;

    public void ShowInfo(int ID,bool isCamera = false)
    {
		cameraType = isCamera;
		if(isCamera)
		{
			Main.Instance.topFrame.modelCamera.enabled = false;
			Main.Instance.topFrame.namecamera.enabled = false;
		}

        titleLabel.text = CommonData.Instance.TranslatedString(507000);
        InfoLabel.text = CommonData.Instance.TranslatedString(ID);

        this.SetupBtn(BackBtn, "BackBtn");
        // Enables the pop-up's collider when one is present.
        if (this.GetComponent<BoxCollider>() != null)
        {
            this.GetComponent<BoxCollider>().enabled = true;
        }
    }

	public void ShowInfo(int TitleID, string Info)
	{		
		titleLabel.text = CommonData.Instance.TranslatedString(TitleID);
		InfoLabel.text = Info;		
		this.SetupBtn(BackBtn, "BackBtn");
		if (this.GetComponent<BoxCollider>() != null)
		{
			this.GetComponent<BoxCollider>().enabled = true;
		}
	}

	private void SetupBtn(GameObject button, string str)
	{
		UIButton btn = button.GetComponent<UIButton>();
		// Clearing first keeps repeated ShowInfo calls from adding OnBackClick more than once.
		btn.onClick.Clear();
		EventDelegate.Add(btn.onClick, new EventDelegate.Callback(OnBackClick));
		MainUIGeneral.AddCourseButton(button, "PageQAInfo", str);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundCancel);
		MainUIGeneral.AddDoubleClickPreventer(button);
	}

    private void OnBackClick()
    {
        TweenScale.Begin(gameObject, 0.1f, Vector3.zero);

		if(cameraType)
		{
			Main.Instance.topFrame.modelCamera.enabled = true;
			Main.Instance.topFrame.namecamera.enabled = true;
		}

		// Waits 10 frames so the 0.1 s shrink can play before the object is removed.
		CDaemon.CallAfterFrames (10, () => {
			Destroy(gameObject); 
		});
    }

    void Start()
    {
	}


    void Update()
    {

    }
}
