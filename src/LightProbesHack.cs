/// <summary>
/// Without a Pro license, loads the named scene while carrying existing NetworkView objects across,
/// then additively loads FightingPage on top. It returns false and does nothing when a Pro license
/// is present, the scene is already loaded, or the scene cannot be streamed yet. Otherwise it
/// starts the load and returns true.
/// </summary>
public class LightProbesHack
{
	public static bool LoadLevelIfNeeded(string levelName)
	{
		if ( UnityEngine.Application.HasProLicense() ||
				UnityEngine.Application.loadedLevelName == levelName ||
				!UnityEngine.Application.CanStreamedLevelBeLoaded(levelName))
		{
			return false;
		}
		
		// Create a GameObject to store previous scene objects
		var crossSceneObj = new UnityEngine.GameObject("_CrossSceneObj_");
		UnityEngine.Object.DontDestroyOnLoad(crossSceneObj);
		// Parenting them under a DontDestroyOnLoad object keeps each NetworkView's object alive
		// through LoadLevel.
		var networkViews = UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.NetworkView)) as UnityEngine.NetworkView[];
		foreach (var nv in networkViews)
		{
			nv.transform.parent = crossSceneObj.transform;
		}
		
		var loaded = false;
		// The pvp value is captured before the load and written back once the new scene is in
		// place.
		var orgPvp = TELRIRELMainController.pvp;
		System.Action onLevelWasLoaded = ()=>{
			loaded = true;
			
			// Inherit objects to new scene
			var fellowList = new System.Collections.Generic.List<UnityEngine.Transform>();
			// Children are collected first because detaching them during the loop would change the
			// set being enumerated.
			foreach (UnityEngine.Transform fellow in crossSceneObj.transform)
				fellowList.Add(fellow);
			foreach (var fellow in fellowList)
				fellow.parent = null;
			
			// Destroy junks
			UnityEngine.Object.DestroyImmediate(crossSceneObj);
			UnityEngine.Object.DestroyImmediate(UnityEngine.Camera.main.gameObject);
			UnityEngine.Object.DestroyImmediate(UnityEngine.GameObject.Find(levelName));
			
			// Loading addition scene
			TELRIRELMainController.multiplayer = UnityEngine.Object.FindObjectOfType(typeof(UnityEngine.NetworkView));
			TELRIRELMainController.pvp = orgPvp;
			UnityEngine.Application.LoadLevelAdditive("FightingPage");
		};
		
		CDaemon.onLevelWasLoaded += onLevelWasLoaded;
		// UntilCall checks loaded every frame and unsubscribes the handler once it has run.
		CDaemon.UntilCall(()=>loaded, ()=>{
			CDaemon.onLevelWasLoaded -= onLevelWasLoaded;
		});
		
		// Loading main scene
		UnityEngine.Application.LoadLevel(levelName);
		return true;
	}
}
