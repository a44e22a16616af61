/*
 * Adds one T component to a shared GameObject the first time Instance is read, reusing a scene
 * object with the same name or creating one that survives scene loads.
 */
using UnityEngine;


public abstract class CDaemon<T> : MonoBehaviour
	where T : MonoBehaviour
{
	#region -- Static Part --

	public static bool destroyed { get { return CDaemon.isQuitting; } }
	public static bool hasInstance { get { return instance; } }

	public static T Instance {
		get {
			if (!instance) {
				if (destroyed) {
					throw new System.Exception(string.Format(
						"It is invalid to create CDaemon<{0}> after destroyed.",
						typeof(T).Name));
				}
				if (!gameObj) {
					// A scene object already named this way is reused, so several CDaemon<T> types
					// can share one GameObject.
					if (!( gameObj = GameObject.Find(gameObjName) )) {
						DontDestroyOnLoad( gameObj = new GameObject(gameObjName) );
					}
				}
				instance = gameObj.AddComponent<T>();
			}
			return instance;
		}
	}
	static string gameObjName = "#Daemon";
	static T instance;
	static GameObject gameObj;
	public static T Create() { return Instance; }

	#endregion, Static Part

	protected CDaemon() {}
}
