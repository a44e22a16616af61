/*
 * Places a pointer mark on a target button after a delay. DisplayTrainingMark clears earlier marks
 * and any pending show, stores its arguments in fields, and schedules ShowContent through Invoke.
 * ShowContent creates a container under the panel if needed, and ShowMark adds the mark as a child
 * of the button and records it in markObjs. Initialize must run first because it creates markObjs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TrainingMarkManager : MonoBehaviour 
{
	GameObject panel;

	GameObject contents;

	List<GameObject> markObjs;
	
	/// <summary>
	/// Down uses the right finger prefab, Top the left, and any other value the default prefab.
	/// </summary>
	public enum MarkTpye
	{
		NonDisplay,
		Down,
		Top,
		Num,
	}
	MarkTpye markType;
	
	GameObject button;
	
	int MarkLabelID;
	
	
	[SerializeField]
	string defaultMarkPrefab = "UILocal/Prefabs/TrainingMark";
	
	string defaultMarkPrefab_L = "UILocal/SFX/sfx_guide_finger_l";
	
	string defaultMarkPrefab_R = "UILocal/SFX/sfx_guide_finger_r";

	Vector2 markShift = Vector2.zero;

	/// <summary>
	/// Seconds between a display request and the mark appearing.
	/// </summary>
	float m_fDelayTime = 0.5f;
	
	bool _inFightScene = false;

	public string DefaultMarkPrefab
	{
		get
		{
			return defaultMarkPrefab;
		}
		set
		{
			defaultMarkPrefab = value;
		}
	}

	void Start()
	{
		
	}

	public void Initialize(GameObject panel, bool inFightScene = false)
	{
		this.panel = panel;

		markObjs = new List<GameObject>();
		
		_inFightScene = inFightScene;
	}
	public float DelayTime
	{
		get { return m_fDelayTime;}
		set {m_fDelayTime = value;}
	}

	public void DisplayTrainingMark(MarkTpye type, GameObject markBtn, Vector2 shift, int LabelID)
	{
		//删除原有
		ClearOldMark();
		// Arguments go into fields because Invoke cannot pass parameters; a new request made
		// within the delay cancels the pending one, so only the latest is shown.
		if(type == MarkTpye.NonDisplay)
		{
			//隐藏标记
			if (contents != null)
			{
				FakeHiding();
			}
		}
		else
		{
			markType = type;
			
			button = markBtn;
			
			markShift = shift;
			
			MarkLabelID = LabelID;
			
			//删除原有
			ClearOldMark();
			
			Invoke("ShowContent", DelayTime);
		}
	}
	
	private void ShowContent()
	{
		//没有标记控件则创建
		if(contents == null)
		{
			SetupUIWidget();
		}
		
		ShowMark(markType, button);
	}
	
	void SetupUIWidget()
	{
		contents = NGUITools.AddChild(panel);
		contents.name = "TrainingMarkContents";
		contents.transform.localPosition = new Vector3();
	}

	void ShowMark(MarkTpye type, GameObject markBtn)
	{
		if(markBtn == null)
		{
			// If the button is gone when the delay ends, no mark is made.
			return;
		}
		
		GameObject theMark = null;
		if(type == MarkTpye.Down)
		{
			theMark = NGUITools.AddChild(markBtn, Resources.Load(defaultMarkPrefab_R) as GameObject);
		}
		else if(type == MarkTpye.Top)
		{
			theMark = NGUITools.AddChild(markBtn, Resources.Load(defaultMarkPrefab_L) as GameObject);
		}
		else
		{
			theMark = NGUITools.AddChild(markBtn, Resources.Load(defaultMarkPrefab) as GameObject);
		}
		
		theMark.AddComponent<UIPanel>();
		
		// The mark gets z 100 outside fight scenes and 0 inside them. It then moves to the centre
		// of the parent's box or capsule collider, and then by the shift. For example, a box
		// centre of (10, 20, 0) and a shift of (5, -5) give (15, 15, 100).
		theMark.transform.localPosition = new Vector3(0,0, _inFightScene?0:100);
		
		if(theMark.transform.parent != null && theMark.transform.parent.collider != null)
		{
			if(theMark.transform.parent.collider.GetType() == typeof(BoxCollider))
			{
				theMark.transform.localPosition += theMark.transform.parent.GetComponent<BoxCollider>().center;
			}
			else if(theMark.transform.parent.collider.GetType() == typeof(CapsuleCollider))
			{
				theMark.transform.localPosition += theMark.transform.parent.GetComponent<CapsuleCollider>().center;
			}
		}
		
		theMark.transform.localPosition += new Vector3(markShift.x,   markShift.y,  0);
		
		//引导对话框文字设置
		if(type != MarkTpye.NonDisplay || type != MarkTpye.Num)
		{
			// The chosen prefab needs a UILabel child to hold the translated text.
			theMark.transform.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(MarkLabelID);
		}
		
		//不能碰撞组件
		string LAYER_NAME = "Default";
		foreach(Transform trans in theMark.GetComponentsInChildren<Transform>())
		{
			trans.gameObject.layer = LayerMask.NameToLayer(LAYER_NAME);

			if(trans.collider)
			{
				// Colliders inside the mark are disabled in fight scenes.
				trans.collider.enabled = !_inFightScene;
			}
		}
		
		// Recorded here so that ClearOldMark can destroy it later.
		markObjs.Add(theMark);
	}
	
	void SetupMarkAnimation(GameObject mark)
	{
		GameObject spMark = mark.transform.GetChild(0).gameObject;
		if(spMark == null)
		{
			return;
		}
		
		Vector3 _pos = spMark.transform.localPosition;
		float _dist = 30;
		Vector3 pos = _pos;
		pos.y += _dist;
		
		TweenPosition tw = spMark.GetComponent<TweenPosition>();
		if(tw != null)
		{
			UnityEngine.Object.Destroy(tw);
		}
		
		tw = spMark.AddComponent<TweenPosition>();
		tw.style = UITweener.Style.PingPong;
		tw.from = _pos;
		tw.to = pos;
		tw.duration = 0.5f;
		tw.ResetToBeginning();
		tw.Play(true);
	}
	
	public void ClearOldMark()
	{
		// Cancels every pending Invoke on this behaviour, including a scheduled ShowContent.
		CancelInvoke();
		
		foreach(GameObject go in markObjs)
		{
			Destroy(go);
		}
		
		markObjs.Clear();
	}

	void FakeHiding()
	{
		Destroy(contents);
		CleanUp();
	}

	void CleanUp()
	{
		contents = null;
	}
	public bool IsEmptyMark
	{
		get{return markObjs.Count == 0;}
	}
}
