/*
 * Creates a mail box from a prefab under a parent and fills in its title, content and up to three
 * buttons. Each button click is routed to the callback at the same index. Show calls Initialize,
 * which sets button labels and visibility. Start then attaches the click, sound, course and
 * double-click handlers.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class MailContentBox : MonoBehaviour
{
	public delegate void MailBoxDelegate(MailContentBox mcb);
	private Mail _mailItem;
	public UILabel titleLabel;
	public UILabel contentLabel;
	public List<UIButton> btns;
	private MailBoxDelegate[] OnBtnClick;
	private string catagory = "MailContentBox";
	private string[] names = new string[]{"Left", "Center", "Right"};
	private string titleStr = CommonData.Instance.TranslatedString(5000811);

	public static MailContentBox Show(GameObject parent, Vector3 localPos, Mail mail, string[] btnStrs, MailBoxDelegate[] callBack)
	{
		MailContentBox box = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/MailContentBox") as GameObject).GetComponent<MailContentBox>();
		box.transform.localPosition = localPos;
		box.Initialize(mail, btnStrs, callBack);
		return box;
	}

	private void Start()
	{
		SetUIButtonMessage();
	}

	public void Initialize(Mail mail, string[] btnStrs, MailBoxDelegate[] callBack)
	{
		_mailItem = mail;
		int i;
		// Attachment type 0 shows every button that has a label. Any other type shows only the
		// third button, moved to x 0, and hides the rest.
		switch (_mailItem.m_Attachment.m_Type)
		{
		case 0:
			for (i = 0; i < btns.Count; i++)
			{
				// A missing, null or empty label hides the button, so if btnStrs is shorter than
				// btns the extra buttons are hidden.
				if (i < btnStrs.Length && btnStrs[i] != null && btnStrs[i] != string.Empty)
				{
					btns[i].GetComponentInChildren<UILabel>().text = btnStrs[i];
				}
				else
				{
					NGUITools.SetActive(btns[i].gameObject, false);
				}
			}
			break;
		default:
			for (int j = 0; j < btns.Count; j++)
			{
				if (j < btnStrs.Length && btnStrs[j] != null && btnStrs[j] != string.Empty)
				{
					if (j == 2)
					{
						btns[j].GetComponentInChildren<UILabel>().text = btnStrs[j];
						btns[j].transform.localPosition = new Vector3(0, btns[j].transform.localPosition.y, btns[j].transform.localPosition.z);
						continue;
					}
					NGUITools.SetActive(btns[j].gameObject, false);
				}
				else
				{
					NGUITools.SetActive(btns[j].gameObject, false);
				}
			}
			break;
		}
		
		OnBtnClick = callBack;
		DisplayMailInfo(_mailItem);
	}

	private void SetUIButtonMessage()
	{
		for(int i=0; i<btns.Count; i++)
		{
			MainUIGeneral.AddUIButtonSoundPlayer(btns[i].gameObject, MainUIGeneral.SoundAgree);
			MainUIGeneral.AddUIButtonMessage(btns[i].gameObject, this.gameObject, "OnButtonClick", UIButtonMessage.Trigger.OnClick);
			// names holds three course IDs, so btns may have at most three entries.
			MainUIGeneral.AddCourseButton(btns[i].gameObject, catagory, names[i]);
			MainUIGeneral.AddDoubleClickPreventer(btns[i].gameObject);
		}
	
	}

	private void DisplayMailInfo(Mail mail)
	{
		// The title is the sender followed by the translated suffix.
		titleLabel.text = MainUIGeneral.FormatString(mail.Sender + titleStr);
		contentLabel.text = MainUIGeneral.FormatString(mail.Content);
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(contentLabel.transform);
		Vector2 size = b.size;
		size.x = 32f;
		Vector2 center = b.center;
		center.x = 16f;
	}

	private void OnButtonClick(GameObject go)
	{
		CourseManager.Instance.NextStep (go.GetComponent<CourseButton>());
		// The callback index is the button's position in btns, so callBack must have an entry for
		// every button that can be clicked.
		int index = btns.IndexOf(go.GetComponent<UIButton>());
		if(index != -1 && OnBtnClick[index]!= null)
		{
			OnBtnClick[index](this);
		}
	}

	private void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
}
