/*
 * Loading-screen page that builds a panel under the top page's panel and fills it from the
 * UpdateLoadingPageContents prefab. The first collected widget gets a random tip and stays hidden
 * until EnableTip turns it on. An optional second label is filled from FormatStringL(33).
 */
using UnityEngine;

public class UpdateLoadingPage : UIPageManager.UIPage
{
	private GameObject panel, contents;
	
	public override string Name
	{
		get { return "UpdateLoadingPage"; }
	}
	
	public override UIPanel PagePanel
	{
		get { return panel.GetComponent<UIPanel>(); }
	}
	
	void Start() 
	{
		
	}
	
	public override void Show(UIPageManager.UIPage topPage)
	{
		SetUIWeiget(topPage.PagePanel.gameObject);
	}
	
	public override void Hide()
	{
		// The null check lets Hide be called before any Show.
		if(panel!=null)
			DestroyImmediate (panel);
		
		CleanUp ();
	}

	public override void Initialize(UIPageManager manager)
	{
		
	}
	
	private void SetUIWeiget (GameObject parent)
	{
		// A repeated Show is ignored while contents exists; the panel is created only once.
		if(contents!=null)
			return;
		if(panel == null){
			panel = NGUITools.AddChild(parent);
			panel.name= ("UpdateLoadingPagePanel");
			panel.AddComponent<UIPanel>();
		}
		
		GameObject go = Resources.Load("UILocal/Prefabs/UpdateLoadingPageContents") as GameObject;
		
		contents = NGUITools.AddChild(panel, go);
		contents.name = ("UpdateLoadingPageContents");
		contents.transform.localPosition = Vector3.zero;
		
		// The tip text is chosen now but its label starts hidden.
		UILabel label = (contents.GetComponent<WidgetsCollector>().collects[0] as GameObject).GetComponent<UILabel>();
		label.text = CommonData.Instance.GetRandomTip();
		
		NGUITools.SetActive(label.gameObject, false);
		
		// Only prefabs whose collector has more than one entry get the second label.
		if(contents.GetComponent<WidgetsCollector>().collects.Length > 1)
		{
			UILabel version = (contents.GetComponent<WidgetsCollector>().collects[1] as GameObject).GetComponent<UILabel>();
			version.text = MainUIGeneral.FormatStringL (33);
		}
	}
	
	public void EnableTip(bool enable)
	{
		// Requires an earlier Show; contents is null before that and after Hide.
		GameObject obj = (contents.GetComponent<WidgetsCollector>().collects[0] as GameObject);
		
		NGUITools.SetActive(obj, enable);
	}
	
	private void CleanUp()
	{
		panel = null;
		contents = null;
	}
	
	private void FakeHiding()
	{
		GameObject.Destroy (contents);
	}
	
	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint (this);
	}
}
