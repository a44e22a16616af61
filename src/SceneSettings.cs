using UnityEngine;
using System.Collections;

/// <summary>
/// Use this class to specify scene render settings, each scene can have up to one instance of SceneSettings; 
/// Settings in SceneSettings will overwrite default settings;
/// In editor mode SceneSettings's update even if not in play mode;
/// </summary>
[ExecuteInEditMode]
public class SceneSettings : MonoBehaviour {
	// Singleton;
	public static SceneSettings Instance { get; private set; }
	
	/// <summary>
	/// SceneSettings must be attached on a global gameobject.
	/// </summary>
	void Awake ()
	{
		if (Instance) 
		{
			Debug.LogError(string.Format("There has been a SceneSettings attached on \"{0}\". The duplicate one attached on \"{1}\" will be removed.", Instance.name, name));
			// Removes only this component; its GameObject stays.
			Destroy (this);
		}
		else
		{
			Instance = this;
			ApplyRenderSettings();
			
			// In editoe mode update at all times;
			if (Application.isEditor)
			{ 
				// In the editor, settings are re-applied every frame while the coroutine runs, so
				// inspector edits show at once.
				StartCoroutine(EditorUpdate());
			}
		}
	}
	
	void OnDestroy () { if (Instance == this) Instance = null; }
	
	IEnumerator EditorUpdate () 
	{
		while (true){ ApplyRenderSettings(); yield return null;	}
	}
	
	#region  Render settings;
	public bool fog;
	public Color fogColor = Color.gray;
	public FogMode fogMode = FogMode.ExponentialSquared;
	public float  fogDensity = 0.01f;
	public float  linearFogStart = 0.0f;
	public float  linearFogEnd = 300.0f;
	
	public Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1.0f);
	public Material skyboxMaterial;
	public float haloStrength = 0.5f;
	public float flareStrength = 1.0f;
	#endregion
	
	/// <summary>
	/// Overwrites every listed RenderSettings value, including any set elsewhere since the last
	/// call.
	/// </summary>
	public void ApplyRenderSettings ()
	{
		RenderSettings.fog               = fog;
		RenderSettings.fogColor          = fogColor;
		RenderSettings.fogMode           = fogMode;
		RenderSettings.fogDensity        = fogDensity;
		// Start and end distances take effect only in Linear fog mode; density applies to the
		// exponential modes.
		RenderSettings.fogStartDistance  = linearFogStart;
		RenderSettings.fogEndDistance    = linearFogEnd;
		RenderSettings.ambientLight      = ambientLight;
		RenderSettings.skybox            = skyboxMaterial;
		RenderSettings.haloStrength      = haloStrength;
		RenderSettings.flareStrength     = flareStrength;
	}
}
