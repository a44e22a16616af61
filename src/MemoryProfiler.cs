/*
 * Shows a runtime memory inspector drawn with IMGUI. Sample first unloads unused assets, and once
 * that request is done it sorts every loaded object into a static dictionary of ObjectDataList
 * buckets. Each bucket holds ObjectData entries that report an object's runtime memory size and
 * hide flags. Update refreshes the Unity and Mono allocated and reserved totals every second,
 * while OnGUI draws a summary with a draggable height, expandable per-category lists and a sliding
 * texture preview. Leak destroys scene objects other than the profiler and samples again a frame
 * later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public partial class MemoryProfiler : CDaemon<MemoryProfiler> {
	/// <summary>
	/// Wraps one object; Size and Flag fall back to 0 once the object is destroyed, using Unity's
	/// overloaded bool check.
	/// </summary>
	private struct ObjectData {
		private UnityEngine.Object obj;

		public ObjectData(UnityEngine.Object obj) {
			this.obj = obj;
		}

		public int Size {
			get { return obj ? UnityEngine.Profiler.GetRuntimeMemorySize(obj) : 0; }
		}

		public HideFlags Flag {
			get { return obj ? obj.hideFlags : 0; }
		}

		/// <summary>
		/// Hidden is true when the object carries any flag bit outside the static mask:
		/// HideInHierarchy alone is visible, but HideAndDontSave adds DontSave bits and is hidden;
		/// zero flags are visible.
		/// </summary>
		public bool Hidden {
			get { return (Flag & MemoryProfiler.flags) != Flag; }
		}

		public UnityEngine.Object Obj {
			get { return obj; }
		}

		public void Clear() {
			obj = null;
		}

		/// <summary>
		/// Shared by every entry; when set, ToString prefixes the entry with its hide flags.
		/// </summary>
		public static bool printHideFlag = false;

		public override string ToString() {
			// A destroyed object shows a red "destroyed" and an empty name shows a yellow
			// "unknown", using rich-text tags.
			var name = obj ? string.IsNullOrEmpty(obj.name) ? "<color=yellow>unknown</color>" : obj.name : "<color=red>destroyed</color>";

			if (printHideFlag)
				return string.Format("[{2}] <b>{0}</b> \t{1:N0} Bytes", name, Size, obj ? obj.hideFlags : 0);
			else
				return string.Format("<b>{0}</b> \t{1:N0} Bytes", name, Size);
		}

		public void OnGUI() {
			GUILayout.BeginHorizontal();
			if (obj is Texture) {
				GUILayout.Space(5);
				var rect = GUILayoutUtility.GetRect(25f, 25f);

				// The second test uses Unity's overloaded comparison, so a destroyed texture keeps
				// its spacing but gets no thumbnail; clicking a thumbnail hands it to the texture
				// viewer.
				if (obj as Texture != null) {
					GUI.DrawTexture(rect, obj as Texture);
					
					if (GUI.Button(rect, string.Empty, GUIStyle.none)) {
						viewTexture = obj as Texture;
					}
				}
				GUILayout.Space(5);
			}
			GUILayout.Label(this.ToString());
			GUILayout.EndHorizontal();
		}
	}

	/// <summary>
	/// One category bucket whose Count, Size and TotalSize are computed lazily, cached in nullables
	/// and cleared by SetDirty on each Add. Count and Size skip hidden entries, while the Total
	/// values include them.
	/// </summary>
	private class ObjectDataList {
		List<ObjectData> list;
		public bool detail;
		/// <summary>
		/// Caps the rows drawn in the detail view; it grows by 100 per "Next 100..." click and
		/// resets when the bucket is toggled.
		/// </summary>
		public int max = 100;

		public ObjectDataList(List<ObjectData> list = null) {
			this.list = list ?? new List<ObjectData>();
		}

		int? count;
		public int Count {
			get {
				return count ?? (count = list.Count(x => !x.Hidden)).Value;
			}
		}

		int? size;
		public int Size {
			get {
				return size ?? (size = list.Sum(x => x.Hidden ? 0 : x.Size)).Value;
			}
		}

		int? totalSize;
		public int TotalCount {
			get {
				return list.Count;
			}
		}
		public int TotalSize {
			get {
				return totalSize ?? (totalSize = list.Sum(x => x.Size)).Value;
			}
		}

		public ReadOnlyCollection<ObjectData> List {
			get { return list.AsReadOnly(); }
		}

		public void Clear() {
			foreach (var o in list) {
				o.Clear();
			}
		}

		public void Add(UnityEngine.Object obj) {
			list.Add(new ObjectData(obj));
			SetDirty();
		}

		public void SetDirty() {
			count = size = totalSize = null;
		}

		/// <summary>
		/// Unlike OnGUI, this text lists hidden entries too, largest first, with indexes padded to
		/// five characters.
		/// </summary>
		public override string ToString() {
			var sb = new StringBuilder();
			sb.AppendFormat("({0}) \t{1:N0} Bytes", Count, Size);
			if (detail) {
				int i = 0;
				foreach (var o in list.OrderByDescending(x => x.Size))
					sb.AppendFormat("\n{0}. {1}", (++i).ToString().PadLeft(5), o);
			}
			return sb.ToString();
		}

		public void OnGUI(string name) {
			GUILayout.BeginHorizontal();
			if (GUILayout.Button(detail ? "-" : "+", GUILayout.Width(30))) {
				detail = !detail;
				max = 100;
			}
			GUILayout.Space(5);
			GUILayout.Label(string.Format("<b>{0}</b> ({1}) \t{2:N0} Bytes", name, Count, Size));
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();

			if (detail) {
				int i = 0;
				// Filters and sorts the entries on every GUI pass. With max at 100, rows 1 to 100
				// are drawn, and the 101st iteration draws the button instead and stops.
				foreach (var o in list.Where(x => !x.Hidden).OrderByDescending(x => x.Size)) {
					GUILayout.BeginHorizontal();
					GUILayout.Space(30);
					if (++i > max) {
						if (GUILayout.Button("Next 100...", GUILayout.Width(120)))
							max += 100;
						// Closing the horizontal group before break keeps GUILayout's Begin/End
						// calls paired.
						GUILayout.EndHorizontal();
						break;
					}

					GUILayout.Label(i.ToString().PadLeft(5) + ".");
					o.OnGUI();
					GUILayout.FlexibleSpace();
					GUILayout.EndHorizontal();
				}
			}
		}
	}

	/// <summary>
	/// Keys are the five fixed categories from Reset, plus GameObject, MonoBehaviour and the type
	/// name of anything else found.
	/// </summary>
	private static Dictionary<string, ObjectDataList> list = new Dictionary<string, ObjectDataList>();
	/// <summary>
	/// Converts bytes to megabytes (1 MB = 1,048,576 bytes).
	/// </summary>
	private float B2MB = 1F / 1048576;
	private static HideFlags flags = HideFlags.HideInHierarchy | HideFlags.HideInInspector | HideFlags.NotEditable;
	private static Texture viewTexture;
	private static float textureViwerX;
	private static bool closingTextureViwer;

	private float elapsed;

	private float usedUnity;
	private float reservedUnity;
	private float usedMono;
	private float reservedMono;

	private int objectCount;
	private int gameObjInSceneCount;

	private Vector2[] scroll = new Vector2[2];

	private float simpleAreaHight;
	private float minSimpleAreaHight;
	private float maxSimpleAreaHight;

	private GUIStyle centerStyle = new GUIStyle() {
		alignment = TextAnchor.MiddleCenter,
		normal = new GUIStyleState() { textColor = Color.white }
	};
	
	private static Texture2D _gridTexture;
	/// <summary>
	/// Builds a 32x32 checkerboard on demand and rebuilds it if it has been destroyed; it serves as
	/// the backdrop behind previewed textures.
	/// </summary>
	private static Texture2D gridTexture {
		get {
			if (!_gridTexture) {
				_gridTexture = new Texture2D(32, 32, TextureFormat.RGB24, false) {
					name = "gridTexture",
					wrapMode = TextureWrapMode.Repeat,
					filterMode = FilterMode.Point,
					hideFlags = HideFlags.HideAndDontSave
				};

				var gridColor1 = new Color(0.22f, 0.22f, 0.22f, 1f);
				var gridColor2 = new Color(0.32f, 0.32f, 0.32f, 1f);

				for (int y = 0; y < 32; y++) {
					for (int x = 0; x < 32; x++) {
						// Same-side quadrants get the darker color; for example, (3, 20) compares
						// true with false and gets the lighter one.
						_gridTexture.SetPixel(x, y, (x < 16) == (y < 16) ? gridColor1 : gridColor2);
					}
				}
				// Uploads the texture without mipmaps and drops the CPU-side copy.
				_gridTexture.Apply(false, true);
			}
			return _gridTexture;
		}
	}

	/// <summary>
	/// Null or destroyed input gives false, and a root that is active in the hierarchy counts as in
	/// the scene. A root that is inactive itself is switched on briefly, and only a root in a
	/// loaded scene becomes active in the hierarchy. The switch fires activation callbacks on that
	/// hierarchy.
	/// </summary>
	static bool IsInScene(GameObject gameObj) {
		if (!gameObj)
			return false;

		var root = gameObj.transform.root.gameObject;
		if (root.activeInHierarchy)
			return true;
		if (root.activeSelf)
			return false;
		
		root.SetActive(true);
		bool inScene = root.activeInHierarchy;
		root.SetActive(false);
		return inScene;
	}
    
	/// <summary>
	/// Blocks overlapping samples until the enumeration callback clears the flag.
	/// </summary>
	static bool sampling;
	public static void Sample() {
		if (sampling)
			return;
		sampling = true;
		
		// Saves the expanded state of each bucket before Reset rebuilds the dictionary, so the
		// open lists stay open across samples.
		var detailFlags = list.ToDictionary(x => x.Key, x=>x.Value.detail);
		var request = Instance.Reset();
		Instance.enabled = true;
		foreach (var d in list) {
			if (detailFlags.ContainsKey(d.Key))
				d.Value.detail = detailFlags[d.Key];
		}
		
		// Objects are enumerated only in the callback paired with request.isDone, after the
		// unused-asset unload has finished.
		CDaemon.UntilCall(
			() => request.isDone,
			() => {
				sampling = false;

				foreach (var o in UnityEngine.Resources.FindObjectsOfTypeAll<UnityEngine.Object>()) {
					string objType = o.GetType().Name;
					
					// Subclasses fold into their base category, so Texture2D and RenderTexture
					// both land under "Texture"; any other type keeps its own name.
					if (o is Texture)
						objType = "Texture";
					else if (o is Mesh)
						objType = "Mesh";
					else if (o is Material)
						objType = "Material";
					else if (o is AnimationClip)
						objType = "AnimationClip";
					else if (o is AudioClip)
						objType = "AudioClip";
					else if (o is GameObject)
						objType = "GameObject";
					else if (o is MonoBehaviour)
						objType = "MonoBehaviour";
					
					if (!list.ContainsKey(objType))
						list[objType] = new ObjectDataList() { detail = detailFlags.ContainsKey(objType) ? detailFlags[objType] : false };

					list[objType].Add(o);
				}

				 // gathering sample data (also consumming time)
				Instance.objectCount = list.Sum(x => x.Value.TotalCount);
				// Every bucket is scanned, but the cast leaves null for non-GameObjects, and
				// IsInScene rejects null.
				var totalGameObjs = list.SelectMany(x => x.Value.List.Select(y => y.Obj as GameObject).Where(z => IsInScene(z)));
				Instance.gameObjInSceneCount = totalGameObjs.Count();
			}
		);
	}

	/// <summary>
	/// Clears the skybox, lightmaps and light probes, then destroys every in-scene GameObject
	/// except the profiler's own. It adds a bare camera and samples after one frame, because
	/// Destroy takes effect at the end of the frame; whatever stays loaded is still referenced.
	/// </summary>
	public static void Leak() {
		RenderSettings.skybox = null;
		LightmapSettings.lightmaps = null;
		LightmapSettings.lightProbes = null;
		
		foreach (var o in UnityEngine.Resources.FindObjectsOfTypeAll<UnityEngine.Object>()) {
			if (IsInScene(o as GameObject) && o != Instance.gameObject) {
				UnityEngine.Object.Destroy(o);
			}
		}
		new GameObject("Main Camera", typeof(Camera));
		CDaemon.Instance.SendMessage("OnLevelWasLoaded");
        
		CDaemon.CallAfterOneFrame(Sample);
	}

	public static void Switch() {
		// The assignment toggles the flag, and the new value decides whether to sample.
		if (Instance.enabled = !Instance.enabled) {
			Sample();
		}

		Debug.Log(string.Format("MemoryProfiler {0}", Instance.enabled ? "on" : "off"));
	}

	void Awake() {
		enabled = false;
		textureViwerX = Screen.width * CommandLineUI.GuiScale;
	}

	/// <summary>
	/// Rebuilds the five buckets that OnGUI_SimpleArea indexes directly, forces a GC and returns
	/// the unused-asset unload operation.
	/// </summary>
	AsyncOperation Reset() {
		foreach (var d in list) {
			d.Value.Clear();
		}
		list.Clear();

		list["Texture"] = new ObjectDataList();
		list["Mesh"] = new ObjectDataList();
		list["Material"] = new ObjectDataList();
		list["AnimationClip"] = new ObjectDataList();
		list["AudioClip"] = new ObjectDataList();
		
		GC.Collect();
		return Resources.UnloadUnusedAssets();
	}

	void OnDisable() {
		Reset();
	}

	void Update() {
		// Uses unscaled time, so stats still refresh when timeScale is 0. The inner test always
		// passes; it only resets the timer.
		if ((elapsed += Time.unscaledDeltaTime) >= 1) {
			if ((elapsed = 0) == 0) {
				// get memory usage
				usedUnity = UnityEngine.Profiler.GetTotalAllocatedMemory() * B2MB;
				reservedUnity = UnityEngine.Profiler.GetTotalReservedMemory() * B2MB;
				usedMono = UnityEngine.Profiler.GetMonoUsedSize() * B2MB;
				reservedMono = UnityEngine.Profiler.GetMonoHeapSize() * B2MB;
			}
		}
	}

	void OnGUI() {
		// The box is drawn before the scaling matrix, in raw pixels, oversized by 10 on each side
		// so it covers the whole screen.
		GUI.Box(new Rect(-10, -10, Screen.width + 20, Screen.height + 20), string.Empty);

		// Layout works in scaled units: the pixel size divided by GuiScale, which GUI.matrix
		// scales back up.
		var screen = new Rect(0, 0, Screen.width / CommandLineUI.GuiScale, Screen.height / CommandLineUI.GuiScale);
		GUI.matrix = CommandLineUI.GuiMatrix;

		OnGUI_TextureViewer(screen);

		GUILayout.BeginArea(new Rect(5, 5, screen.width - 10, screen.height - 10));
			GUILayout.BeginHorizontal();
				if (GUILayout.Button(string.Empty, GUILayout.Width(30)))
					enabled = false;
				// An empty button with a centered "X" label drawn over it, shifted one pixel left.
				var lastRect = GUILayoutUtility.GetLastRect();
				lastRect.x -= 1;
				GUI.Label(lastRect, "<b>X</b>", centerStyle);
				if (GUILayout.Button("Take Sample", GUILayout.Width(120)))
					Sample();
				if (GUILayout.Button("Detect Leak", GUILayout.Width(120)))
					Leak();
			GUILayout.EndHorizontal();

			OnGUI_SimpleArea(screen);
			OnGUI_DetailArea(screen);
		GUILayout.EndArea();
	}
	
	void OnGUI_SimpleArea(Rect screen) {
		var sb = new StringBuilder();
		sb.AppendFormat("<b>Used Total:</b> {0:F1} MB  <b>Unity:</b> {1:F1} MB  <b>Mono:</b> {2:F1} MB", (usedUnity + usedMono), usedUnity, usedMono);
		// Heights are measured once, while they are still zero. The minimum is the first line's
		// height minus 2, and the maximum is the full text's height plus 10.
		if (minSimpleAreaHight == .0f) {
			simpleAreaHight = minSimpleAreaHight = GUI.skin.label.CalcHeight(new GUIContent(sb.ToString()), screen.width) - 2;
		}
		sb.AppendLine();
		sb.AppendFormat("<b>Reserved Total:</b> {0:F1} MB  <b>Unity:</b> {1:F1} MB  <b>Mono:</b> {2:F1} MB\n", (reservedUnity + reservedMono), reservedUnity, reservedMono);

		// Takes reserved memory, which already includes used memory, and divides by 1024 to turn MB
		// into GB; for example 1536 MB reads as 1.50 GB.
		sb.AppendFormat("<b>Total System Memory Usage:</b> {0:F2} GB\n\n", (reservedUnity + reservedMono) / 1024f);

		// These rows use the Total values, so hidden objects count here but not in the list
		// headers.
		sb.AppendFormat("<b>Textrues:</b> {0} / {1:N0} Bytes\n", list["Texture"].TotalCount, list["Texture"].TotalSize);
		sb.AppendFormat("<b>Meshes:</b> {0} / {1:N0} Bytes\n", list["Mesh"].TotalCount, list["Mesh"].TotalSize);
		sb.AppendFormat("<b>Materials:</b> {0} / {1:N0} Bytes\n", list["Material"].TotalCount, list["Material"].TotalSize);
		sb.AppendFormat("<b>AnimationClips:</b> {0} / {1:N0} Bytes\n", list["AnimationClip"].TotalCount, list["AnimationClip"].TotalSize);
		sb.AppendFormat("<b>AudioClips:</b> {0} / {1:N0} Bytes\n", list["AudioClip"].TotalCount, list["AudioClip"].TotalSize);
		sb.AppendFormat("<b>GameObject in Scene:</b> {0}\n", gameObjInSceneCount);

		sb.AppendFormat("<b>Total Object Count:</b> {0}", objectCount);
		if (maxSimpleAreaHight == .0f) {
			simpleAreaHight = maxSimpleAreaHight = GUI.skin.label.CalcHeight(new GUIContent(sb.ToString()), screen.width) + 10;
		}

		scroll[0] = GUILayoutExt.BeginScrollView(scroll[0], GUILayout.Height(simpleAreaHight), GUILayout.MaxWidth(float.MaxValue));
		GUILayout.Label(sb.ToString());
		GUILayoutExt.EndScrollView(true);

		// Drag handle: a dotted label is drawn twice with a one-pixel offset for a shadow. The hit
		// area is 40 units tall, starting 20 above the handle, and holding it starts Drag.
		GUILayout.Box(string.Empty, GUILayout.Height(12));
		var dragArea = GUILayoutUtility.GetLastRect();
		dragArea.y -= 3;
		GUI.Label(dragArea, "<color=#AAAAAAAA><b>............</b></color>", centerStyle);
		dragArea.position -= Vector2.one;
		GUI.Label(dragArea, "<color=#000000AA><b>............</b></color>", centerStyle);
		dragArea.y -= 20;
		dragArea.height = 40;
		if (GUI.RepeatButton(dragArea, string.Empty, GUIStyle.none)) {
			StartCoroutine(Drag());
		}
	}
	
	void OnGUI_TextureViewer(Rect screen) {
		if (!viewTexture)
			return;

		// Slides toward half the width when open and toward 1.1 times the width when closing; at
		// 60 fps the factor is about 0.083 per frame. The reset waits until frame end, so the
		// window callback still has viewTexture during this pass.
		var targetX = screen.width * (closingTextureViwer ? 1.1f : .5f);
		textureViwerX = Mathf.Lerp(textureViwerX, targetX, Time.unscaledDeltaTime * 5);
		if (closingTextureViwer && textureViwerX > screen.width) {
			CDaemon.CallOnFrameEnd(() => {
				textureViwerX = screen.width;
				closingTextureViwer = false;
				viewTexture = null;
			});
		}
			
		var textureViwerRect = new Rect(textureViwerX, 0, screen.width / 2, screen.height);
		GUI.Window(GUIUtility.GetControlID(FocusType.Passive), textureViwerRect, id => {
			GUILayout.BeginHorizontal();
				GUILayout.Label(string.Format("<b>{0}</b>", viewTexture.name));
				GUILayout.FlexibleSpace();
				if (GUILayout.Button("<b>X</b>", GUILayout.Width(25), GUILayout.Height(25))) {
					closingTextureViwer = true;
				}
			GUILayout.EndHorizontal();

			// Scales the texture down to the window width, then to the height minus 80 for the
			// header and footer, and centers it. For example, 1024x512 in a 400x600 window becomes
			// 400x200 at (0, 200).
			var textureRect = new Rect(0, 0, viewTexture.width, viewTexture.height);
			if (textureRect.xMax > textureViwerRect.width) {
				textureRect.size *= (textureViwerRect.width / textureRect.xMax);
			}
			if (textureRect.yMax > textureViwerRect.height - 80) {
				textureRect.size *= ((textureViwerRect.height - 80) / textureRect.yMax);
			}
			textureRect.position = (textureViwerRect.size - textureRect.size) / 2;
			// Tiling the texture coordinates by size/32 keeps each checker tile 32 units wide.
			GUI.DrawTextureWithTexCoords(textureRect, gridTexture, new Rect(0, 0, textureRect.width / gridTexture.width, textureRect.height / gridTexture.height), false);
			GUI.DrawTexture(textureRect, viewTexture);

			GUILayout.FlexibleSpace();
			
			GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				// viewTexture is typed as Texture, so format is read by reflection when the
				// runtime type has that property; otherwise the format is left blank.
				PropertyInfo format = viewTexture.GetType().GetProperty("format");
				var fname = format != null ? format.GetValue(viewTexture, null).ToString() : string.Empty;
				GUILayout.Label(string.Format("<b>{0}x{1} {2} {3:N0} Bytes</b>", viewTexture.width, viewTexture.height, fname, UnityEngine.Profiler.GetRuntimeMemorySize(viewTexture)));
				GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.Space(25);
		}, string.Empty, GUI.skin.box);
		// An invisible button over the viewer, drawn before the lists, takes the clicks in that
		// area.
		GUI.Button(textureViwerRect, string.Empty, GUIStyle.none);
	}

	bool drag;

	/// <summary>
	/// Ignores repeat calls while a drag runs. Each frame it sets the height to the start value
	/// plus the swipe's vertical offset in GUI units, clamped to the measured range; for example,
	/// 60 + 40/2 = 80. It restores the scroll positions so the views don't scroll along with the
	/// drag.
	/// </summary>
	IEnumerator Drag() {
		if (drag)
			yield break;

		drag = true;
		var startValue = simpleAreaHight;
		var orgScroll = new Vector2[] { scroll[0], scroll[1] };
		while (Swipe.Instance.state != Swipe.states.none) {
			yield return CDaemon.waitForEndOfFrame;

			simpleAreaHight = Mathf.Clamp(startValue + Swipe.Instance.offset.y / CommandLineUI.GuiScale, minSimpleAreaHight, maxSimpleAreaHight);
			scroll[0] = orgScroll[0];
			scroll[1] = orgScroll[1];
		}
		drag = false;
	}
}
