/*
 * Manages a stack of UI pages. Pages are loaded by name from uiPath in Resources, cached in
 * pageMap and initialized once. Initialize must run first: it puts a RootPage at index 0, and
 * every push and pop reads the top entries. A push calls PushPageHide on the current top and shows
 * the new page with the previous page as argument. A pop hides the top and calls BackShow on the
 * new top. Debug builds also create a command-line UI in Start.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// Page handle manager.
public class UIPageManager : MonoBehaviour {
	// Page base
	public abstract class UIPage : MonoBehaviour{
		public abstract string Name { get; }

		public abstract UIPanel PagePanel { get; }

		public virtual void BackShow(UIPage topPage){
			Show(topPage);
		}
		public virtual void PushPageHide()
		{
		}	
		public abstract void Show(UIPage topPage);
		public abstract void Hide();

		//Initialize
		public abstract void Initialize(UIPageManager manager);
	}

	private RootPage rootPage;
	
	private Dictionary<string, UIPage> pageMap = new Dictionary<string,UIPage>();
	private List<UIPage> 			   pageStack = new List<UIPage>();

	public string uiPath = "UILocal/Prefabs/";
	
	public List<UIPage> spritePage{
		get{
			return pageStack;
		}
	}

	void Start () {
		//Create command line UI
		if(Debug.isDebugBuild){
			CDaemon<CommandLineUI>.Create();
		}
	}
	
	public void Initialize(IEnumerable<string> pages, UIPanel rootPanel){
		GameObject rootPage = new GameObject("_ROOT_");
		
		this.rootPage = rootPage.AddComponent<RootPage>();
		this.rootPage.rootPanel = rootPanel;
		
		pageStack.Add(this.rootPage);
	}

	public UIPage PushPage(string pageName){
		UIPage newPage = GetPage(pageName);
		// Reads the current top, so an empty stack (Initialize not called) throws here.
		pageStack[pageStack.Count - 1].PushPageHide();
		pageStack.Add(newPage);
		
		newPage.Show(pageStack[pageStack.Count-2]);
		// Every pushed page's panel is placed at local z = -50.
		newPage.PagePanel.gameObject.transform.localPosition = new Vector3(0,0,-50);
		return newPage;
	}
	public void PopPage(){
		// The root is never popped; a stack holding only the root throws.
		if(pageStack.Count <= 1){
			throw new InvalidOperationException("Page stack empty.");
		}
		pageStack[pageStack.Count - 1].Hide();
		pageStack.RemoveAt(pageStack.Count - 1);
		
		// For example, [root, A, B] becomes [root, A] and A.BackShow(root) runs. But [root, A]
		// becomes [root] and nothing is shown.
		if(pageStack.Count > 1){
			pageStack[pageStack.Count - 1].BackShow(pageStack[pageStack.Count-2]);
		}
	}
	
	public void PopPagesTo(int to){
		// Keeps to + 2 entries, so to counts pages above the root from 0. For example, to = 0
		// turns [root, A, B, C] into [root, A], followed by A.BackShow(root).
		while(pageStack.Count > to + 1 + 1){
			pageStack[pageStack.Count - 1].Hide();
			pageStack.RemoveAt(pageStack.Count - 1);
		}
		
		pageStack[pageStack.Count - 1].BackShow(pageStack[pageStack.Count-2]);
	}
	
	public void PopPagesTo(string name){
		// Pops from the top until the first page with a matching name, then calls BackShow on that
		// page.
		while(pageStack[pageStack.Count - 1].Name != name)
		{
			pageStack[pageStack.Count - 1].Hide();
			pageStack.RemoveAt(pageStack.Count - 1);
		}
		pageStack[pageStack.Count - 1].BackShow(pageStack[pageStack.Count-2]);
	}

	public UIPage Peek(){
		// Returns the root when it is the only entry, while GetTopPage throws in that case.
		return pageStack.Count == 0 ? null : pageStack[pageStack.Count - 1];
	}

	public UIPage GetPage(string name)
	{
		if(!pageMap.ContainsKey(name)){
			// The prefab is instantiated only on the first request; later requests, including
			// repeated pushes, get the same instance.
			pageMap.Add(name, ((GameObject)GameObject.Instantiate(Resources.Load(uiPath + name))).GetComponent<UIPage>());
			pageMap[name].Initialize(this);
		}
		return pageMap[name];
	}
	public UIPage GetTopPage()
	{
		if(pageStack.Count <= 1){
			throw new InvalidOperationException("Page stack empty.");
		}
		return pageStack[pageStack.Count-1];
	}
	public UIPage GetPrePage()
	{
		// A previous page must be something other than the root, so at least three entries are
		// needed.
		if(pageStack.Count <= 2){
			throw new InvalidOperationException("Has no PrePage.");
		}
		return pageStack[pageStack.Count-2];
	}
}
