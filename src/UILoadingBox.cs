/*
 * Loading overlay page. The static Show methods instantiate the prefab under a parent and set its
 * position and start delay. Start moves the whole hierarchy to the Default layer and fills the
 * labels with localized text. It then adds page-in and page-out clips, starts a repeating label
 * refresh, adds an Escape key binding when a key manager exists, and schedules the animated entry.
 * LeaveFunction plays page-out only if entry has started; otherwise it calls the handler and
 * destroys the box at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UILoadingBox : UIPageControl {
	public GameObject  content;
	public GameObject  linkLabel;
	public GameObject  infoLabel;
	public GameObject  background;
	
	private string  linkStr = string.Empty;	
	private string  infoStr = string.Empty;	
	
	private string loadingPointStr = ".";
	private int maxPointLength = 6;
    static private Vector3 defaultLocalPos = new Vector3(0f, 0f, -710f);
	
	//the start delay of showing loading box
	private float loadingBoxDelayTime = 0.5f;
	
	private UILabel linkUILabel;

	private bool _backgroundState;

	private bool animationStartFlag = false;
    	
	public AnimationClip pageIn;
	public AnimationClip pageOut;

    private string pageInName = "PageIn";
   	private string pageOutName = "PageOut";
   	private float animationDuration = 0.25f;
	private float duration = 0.3f;
	
	public string LinkStr
	{
		get
		{
			// The localized text is fetched on first use and cached; an empty result is fetched
			// again on the next access.
			if(string.IsNullOrEmpty(linkStr))
			{
				linkStr = CommonData.Instance.TranslatedLocalString(20);
			}
			return linkStr;
		}
	}
	
	public string InfoStr
	{
		get
		{
			if(string.IsNullOrEmpty(infoStr))
			{
				infoStr = CommonData.Instance.TranslatedLocalString(21);
			}
			return infoStr;
		}
	}
	
	public float LoadingBoxDelayTime
	{
		get { return loadingBoxDelayTime;}
		set { loadingBoxDelayTime = value;}
	}
	
	public bool BackgroundState
	{
		get { return _backgroundState; }
		set { _backgroundState = value;}
	}
    public static UILoadingBox Show(GameObject parent, Vector3 localPosition, float delay)
    {
        
		// A null parent is only logged; the code still goes on to AddChild.
		if (!parent)
			Debug.LogError("Null parent LoadingBox.");
        GameObject boxObj =NGUITools.AddChild(parent,Resources.Load("UILocal/Prefabs/UILoadingBox") as GameObject);
        UILoadingBox loadingBox = boxObj.GetComponent<UILoadingBox>();
        loadingBox.transform.localPosition = localPosition;
        loadingBox.loadingBoxDelayTime = delay;
        return loadingBox;
    }

    public static UILoadingBox Show(GameObject parent, float delay)
    {
        GameObject boxObj = NGUITools.AddChild(parent,Resources.Load("UILocal/Prefabs/UILoadingBox") as GameObject);
        UILoadingBox loadingBox = boxObj.GetComponent<UILoadingBox>();
        // This overload sets the world position, while the other one sets localPosition.
        loadingBox.transform.position = defaultLocalPos;
        loadingBox.LoadingBoxDelayTime = delay;
        return loadingBox;
    }
	void Awake(){
	}
	
	// Use this for initialization
	void Start () 
	{		
		gameObject.layer = LayerMask.NameToLayer("Default");
		
		// Passing true includes inactive children, so objects activated later are already on the
		// right layer.
		var children = gameObject.GetComponentsInChildren<Transform>(true);
		
		foreach(var c in children){
			c.gameObject.layer = gameObject.layer;
		}
		animationStartFlag = false;
		
		if(linkLabel != null && linkLabel.GetComponent<UILabel>() != null){
			linkUILabel = linkLabel.GetComponent<UILabel>();
		}
		
		ShowStringContent();
		//start animation clip
		AddPageAnimation();
		// start lable animation
		StartLoadingAnimation();
		// The Escape binding is added only when a key manager exists.
		if(UIKeyBindManager.Instance != null){
			KeyBindEmpty  kbe = gameObject.AddComponent<KeyBindEmpty>();
			kbe.Initialize(gameObject, KeyCode.Escape);		
		}
		//start loading delay
		StartUILoadingPageDelay();
	}
	void ShowStringContent()
	{
		if(linkLabel != null && linkLabel.GetComponent<UILabel>() != null){
			linkLabel.GetComponent<UILabel>().text = LinkStr;
		}
		if(infoLabel != null && infoLabel.GetComponent<UILabel>() != null){
			infoLabel.GetComponent<UILabel>().text =  InfoStr;
		}
	}
	void AddLabelEffect()
	{
		if(linkLabel != null && linkLabel.GetComponent<UILabel>() != null){
			MainUIGeneral.AddNomalContentOutline(linkLabel);
		}
		if(infoLabel != null && infoLabel.GetComponent<UILabel>() != null){
			MainUIGeneral.AddNomalContentOutline(infoLabel);
		}
	}
	void AddPageAnimation()
	{
		if(content.animation == null && pageIn != null && pageOut != null){
			var anim = content.AddComponent<Animation>();
			anim.AddClip(pageIn, pageInName);
			anim.AddClip(pageOut, pageOutName);
		}
	}
	
	void StartUILoadingPageDelay()
	{
		// With a positive delay, content shrinks to nearly zero scale and StartFunction runs later
		// through Invoke. With zero or less, it starts at once.
		if(loadingBoxDelayTime > 0f)
		{
			// put the scale to Minimum
			content.transform.localScale = new Vector3(0.001f,0.001f,0.001f);
			Invoke("StartFunction",loadingBoxDelayTime);
		}else
			StartFunction();
		//refresh the first panel 
		UIPanel panel = gameObject.GetComponent<UIPanel>();
		panel.Refresh();
	}
	public void StartLoadingAnimation()
	{
		if(linkUILabel != null)
		{
				linkUILabel.text = LinkStr;
		}
		// DelayClock and AddLoadingPoint restart each other every duration seconds (0.3). The loop
		// stops when linkUILabel is null, or when Unity halts the coroutine because the object is
		// disabled or destroyed.
		StartCoroutine(DelayClock());
	}
	IEnumerator DelayClock()
	{
		yield return new WaitForSeconds(duration);
		AddLoadingPoint();
	}
	void AddLoadingPoint()
	{
		if(linkUILabel != null)
		{
			// Each tick writes LinkStr back into the label.
			int count = linkUILabel.text.Length - LinkStr.Length;
		 	string s = linkUILabel.text;
		    s = LinkStr;
            linkUILabel.text = s;
			StartCoroutine(DelayClock());
		}
	}
	void StartFunction(){
		content.SetActive(true);
		// Entry uses animationDuration, 0.25 seconds.
		StartFunction(null, animationDuration);
	}
	public override void StartFunction(UIPageEventHandler fn,float durationTime)
	{
		// Marks that entry has begun, so LeaveFunction knows to play the page-out clip.
		animationStartFlag = true;
		if(content.animation != null){
			content.animation.Play(pageInName);
		}
		base.StartFunction(fn,durationTime);
	}
	public override void LeaveFunction(UIPageEventHandler fn,float durationTime)
	{
		// If the box is dismissed before its delayed start, there is nothing to animate out: the
		// handler gets null and the object is destroyed immediately.
		if(animationStartFlag){
			if(content.animation != null){
				content.animation.Play(pageOutName);
			}
			base.LeaveFunction(fn,durationTime);
		}else{
			if(fn!=null)fn(null);
			Destroy(gameObject);
		}
	}
	public override void LeaveFunction(UIPageEventHandler fn)
	{
		LeaveFunction(fn,animationDuration);
	}
	void OnDestroy(){
       	MRelease.ClearAllObjectPoint(this);
	}
}
