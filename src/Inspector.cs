/*
 * An in-game hierarchy and inspector overlay drawn with Unity's immediate-mode GUI. Update runs
 * once a second of real time: it rebuilds the tree of root objects, expands the path to the
 * selected object and reruns the search. OnGUI then draws a header, the hierarchy pane and the
 * inspector pane. The inspector reads and writes component fields and properties through
 * reflection, keeping unfinished text per control in a shared dictionary. Switch turns the overlay
 * on and off. While control is locked, Awake's callback also turns off an optional UICamera's
 * mouse and touch input.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Component = UnityEngine.Component;
using System.Linq;
using System.Reflection;

public class Inspector : CDaemon<Inspector> {
  /// <summary>
  /// All matches by name or by component type, Name by name only, and Type by type only. In All
  /// mode a "t:" prefix switches to type only (see Update).
  /// </summary>
  enum SearchType {
    All,
    Name,
    Type
  }

  /// <summary>
  /// Rebuilt on each refresh in Update and sorted by name. It is shown in place of the tree while
  /// lastSearch is not empty.
  /// </summary>
  List<GameObject> searchResult = new List<GameObject>();
  /// <summary>
  /// The visible hierarchy as nested dictionaries. A key is a GameObject; a null value means the
  /// node is collapsed, and a Dictionary&lt;GameObject, IDictionary&gt; means it is expanded with
  /// its children as keys. The top level holds root objects only.
  /// </summary>
  Dictionary<GameObject, IDictionary> roots = new Dictionary<GameObject, IDictionary>();

  /// <summary>
  /// Text for each edit field, keyed by its IMGUI control ID as a string. Entries are added and
  /// overwritten but never removed here.
  /// </summary>
  Dictionary<string, object> inputs = new Dictionary<string, object>();
  /// <summary>
  /// Fold state per component instance ID, where a missing entry counts as collapsed. It is cleared
  /// whenever a different object is selected.
  /// </summary>
  Dictionary<int, bool> watchComponent = new Dictionary<int, bool>();
  /// <summary>
  /// A single fold flag shared by the Transform of every object, starting expanded.
  /// </summary>
  bool watchTransform = true;

  /// <summary>
  /// Index 0 scrolls the hierarchy pane and index 1 the inspector pane.
  /// </summary>
  Vector2[] scrollPosition = new Vector2[2];
  GameObject _targetGameObject;
  Color backgroundColor = Color.white;
  static float guiScale { get { return CommandLineUI.GuiScale; } }
  Matrix4x4 guiMatrix { get { return CommandLineUI.GuiMatrix; } }
  Rect guiRect;
  GUIStyle backgroundStyle, boxStyle, buttonStyle, labelStyle, windowStyle, windowTitleStyle, headerStyle;
  Rect windowRect;
  bool dragged, pressDragHandle;
  float hierarchyWidth;
  /// <summary>
  /// Converts the pixel split position to GUI units, less 10. For example, a split at 500 px with
  /// guiScale 2 gives (500 - 10) / 2 = 245.
  /// </summary>
  float HierarchyWidth { get { return (hierarchyWidth - 10) / guiScale; } }
  SearchType searchType;
  string search = string.Empty, lastSearch = string.Empty, searchComponentText = string.Empty;
  /// <summary>
  /// Real time at which the next refresh is due. Because realtimeSinceStartup ignores
  /// Time.timeScale, the refresh keeps running while the game is paused.
  /// </summary>
  float refreshTime;

  /// <summary>
  /// addingComponent shows the component picker. While lockControl is true, OnGUI lays an invisible
  /// full-screen button over everything, and Awake's callback switches off the UICamera's mouse and
  /// touch input unless the window is minimized.
  /// </summary>
  bool addingComponent = false, lockControl = false;
  int componentIndex = 0;
  /// <summary>
  /// A key caught on KeyDown and handed to the list box on the next Repaint pass.
  /// </summary>
  KeyCode searchComponentTextKeyCode = KeyCode.None;

  public bool minimized { get; private set; }
  /// <summary>
  /// Any change of selection also closes the component picker.
  /// </summary>
  GameObject targetGameObject {
    get { return _targetGameObject; }
    set {
      _targetGameObject = value;
      addingComponent = false;
    }
  }

  /// <summary>
  /// Extra drawing that runs after the main area on each OnGUI pass. The layer dialog sets it, and
  /// each of its buttons clears it.
  /// </summary>
  Action guiHandler;
  /// <summary>
  /// Name of the property field that took focus. When that field loses focus, its edited text is
  /// committed once and this is reset.
  /// </summary>
  string lastFocus;

  /// <summary>
  /// Built the first time the picker opens and then kept for the whole process.
  /// </summary>
  static List<string> allComponentNames = null;

  /// <summary>
  /// Turning the overlay on also locks control, and turning it off unlocks it. Each opening
  /// restores the full window, full opacity and an empty search.
  /// </summary>
  public static void Switch() {
    Instance.lockControl = Instance.enabled = !Instance.enabled;
    if (Instance.enabled) {
      Instance.minimized = false;
      Instance.backgroundColor.a = 1f;
      Instance.searchType = SearchType.All;
      Instance.lastSearch = Instance.search = string.Empty;
    }
    Debug.Log(string.Format("inspector {0}", Instance.enabled ? "on" : "off"));
  }

  /// <summary>
  /// Starts disabled, so Switch is needed to show the overlay. The type "UICamera" is looked up by
  /// name through reflection, and the callback runs only if all three members exist. Each call sets
  /// useMouse and useTouch to false exactly while control is locked and the window is not
  /// minimized.
  /// </summary>
  void Awake() {
    enabled = false;
    var uiCameraType = Type.GetType("UICamera");
    if (uiCameraType != null) {
      var _nguiEventHandler = uiCameraType.GetProperty("eventHandler");
      var _nguiUseMouse = uiCameraType.GetField("useMouse");
      var _nguiUseTouch = uiCameraType.GetField("useTouch");
      if (_nguiEventHandler != null && _nguiUseMouse != null && _nguiUseTouch != null) {
        CDaemon.WhileCall(() => true, () => {
          var nguiEventHandler = _nguiEventHandler.GetValue(null, null);
          if (nguiEventHandler != null) {
            _nguiUseMouse.SetValue(nguiEventHandler, !lockControl || minimized);
            _nguiUseTouch.SetValue(nguiEventHandler, !lockControl || minimized);
          }
        });
      }
    }
  }

  /// <summary>
  /// The split starts at half the screen width. `!(pressDragHandle = false)` is always true,
  /// because the assignment yields false, so the handler clears the flag and starts OnDragged only
  /// when no drag is already running.
  /// </summary>
  void Start() {
    hierarchyWidth = Screen.width / 2;
    Swipe.Instance.eventHandler += o => {
      if (pressDragHandle) {
        if (!(pressDragHandle = false) && !dragged) StartCoroutine(OnDragged());
      }
    };
  }

  /// <summary>
  /// Each frame, the split follows the touch's x and is clamped so that each pane keeps at least
  /// 100 * guiScale pixels. With a screen width of 1000 and guiScale 2, it stays between 200 and
  /// 800.
  /// </summary>
  IEnumerator OnDragged() {
    dragged = true;
    // Depends on the Swipe state order placing every dragging state between touch_began and touch_stationary.
    while (Swipe.states.touch_began <= Swipe.Instance.state && Swipe.Instance.state <= Swipe.states.touch_stationary) {
      hierarchyWidth = Swipe.Instance.currentPosition.x;
      if (hierarchyWidth < 100f * guiScale) {
        hierarchyWidth = 100f * guiScale;
      } else if (hierarchyWidth > Screen.width - 100f * guiScale) {
        hierarchyWidth = Screen.width - 100f * guiScale;
      }
      yield return null;
    }
    dragged = false;
  }

  /// <summary>
  /// guiRect covers the whole screen in GUI units, since GUI.matrix scales it back up. lastSearch
  /// takes the search text only here, so the pane switches between tree and results once a refresh
  /// has built the matching list.
  /// </summary>
  void Update() {
    guiRect = new Rect(0, 0, Screen.width / guiScale, Screen.height / guiScale);
    if (Time.realtimeSinceStartup > refreshTime) {
      refreshTime = Time.realtimeSinceStartup + 1f;
      _RefreshRoots();
      searchResult.Clear();
      lastSearch = search;
      if (!string.IsNullOrEmpty(search)) {
        var keyword = search.ToLower();
        var searchByName = searchType != SearchType.Type;
        var searchByType = searchType != SearchType.Name;
        // For example, "t: Camera" in All mode becomes the type-only keyword "camera".
        if (searchType == SearchType.All && keyword.Trim().StartsWith("t:")) {
          searchByName = false;
          keyword = keyword.Trim().Substring(2).Trim();
        }
        var conditions = new List<Func<GameObject, bool>>();
        if (searchByName) conditions.Add(obj => obj.name.ToLower().Contains(keyword));
        if (searchByType) {
          // The lookup ignores case and falls back to a UnityEngine-qualified name, so "camera"
          // finds UnityEngine.Camera. A type that is not a Component subclass or an interface adds
          // no condition, and with name matching off the list stays empty and nothing is found.
          var type = Type.GetType(keyword, false, true) ?? Type.GetType(string.Format("UnityEngine.{0},UnityEngine", keyword), false, true);
          // GetComponent's result converts to bool through UnityEngine.Object's implicit operator,
          // so this is true when such a component exists.
          if (type != null && (type.IsSubclassOf(typeof(Component)) || type.IsInterface)) conditions.Add(obj => obj.GetComponent(type));
        }
        foreach (var root in roots) RecursiveSearch(root.Key.transform, conditions.ToArray());
        searchResult.Sort((a, b) => a.name.CompareTo(b.name));
      }
    }
  }

  /// <summary>
  /// Walks the tree depth first, including inactive children. The break adds an object at most once
  /// even when both conditions match, and children are searched whether or not their parent
  /// matched.
  /// </summary>
  void RecursiveSearch(Transform node, params Func<GameObject, bool>[] conditions) {
    if (conditions == null || conditions.Length == 0) return;
    foreach (var condition in conditions) {
      if (condition(node.gameObject)) {
        searchResult.Add(node.gameObject);
        break;
      }
    }
    foreach (Transform child in node) RecursiveSearch(child, conditions);
  }

  /// <summary>
  /// Resources.FindObjectsOfTypeAll also returns objects outside any loaded scene. A root whose own
  /// flag is on but which is not active in the hierarchy is treated as outside a scene. The
  /// temporary activation below runs that object's enable and disable callbacks.
  /// </summary>
  bool _IsInScene(Transform theTransform) {
    var gameObject = theTransform.root.gameObject;
    if (gameObject.activeInHierarchy) return true;
    if (gameObject.activeSelf) return false;
    // An inactive root is briefly activated to test this, and it is deactivated again before
    // returning. A root already listed is not tested again (see _RefreshRoots).
    gameObject.SetActive(true);
    var isInHierarchy = gameObject.activeInHierarchy;
    gameObject.SetActive(false);
    return isInHierarchy;
  }

  /// <summary>
  /// Keeps parentless transforms that are not hidden in the hierarchy. New roots are added
  /// collapsed, and _PruneTree then drops stale keys and syncs expanded levels with the current
  /// children. Each ancestor of the selection is then expanded so the selection is visible. For a
  /// target A/B/C, the stack holds B over A: A is popped first and opened at the top level, and
  /// then B is opened inside A's dictionary.
  /// </summary>
  void _RefreshRoots() {
    var topmostTransform = new List<Transform>();
    foreach (var o in Resources.FindObjectsOfTypeAll<Transform>()) {
      if (o.parent == null && (o.hideFlags & HideFlags.HideInHierarchy) == 0 && (roots.ContainsKey(o.gameObject) || _IsInScene(o))) {
        topmostTransform.Add(o);
      }
    }
    foreach (var transform in topmostTransform) {
      if (!roots.ContainsKey(transform.gameObject)) {
        roots[transform.gameObject] = null;
      }
    }
    _PruneTree(roots, topmostTransform);
    if (targetGameObject != null) {
      var parents = new Stack<Transform>();
      var p = targetGameObject.transform.parent;
      while (p != null) {
        parents.Push(p);
        p = parents.Peek().parent;
      }
      var node = roots;
      while (parents.Count > 0) {
        var parent = parents.Pop().gameObject;
        if (node[parent] == null) {
          node[parent] = new Dictionary<GameObject, IDictionary>();
          foreach (Transform child in parent.transform) node[parent][child.gameObject] = null;
        }
        node = node[parent] as Dictionary<GameObject, IDictionary>;
      }
    }
  }

  /// <summary>
  /// A key stays only while it is non-null (Unity's null check also catches destroyed objects) and
  /// its transform is still in source. Expanded subtrees are then checked against that transform's
  /// current children, and a collapsed subtree returns at once. Keys are collected before removal
  /// because a Dictionary cannot change while it is enumerated. Finally, every child in source that
  /// is missing is added collapsed.
  /// </summary>
  void _PruneTree(Dictionary<GameObject, IDictionary> tree, List<Transform> source) {
    if (tree == null) return;
    var removeKeys = new List<GameObject>();
    foreach (var pair in tree) {
      if (pair.Key != null && source.Contains(pair.Key.transform)) {
        _PruneTree(pair.Value as Dictionary<GameObject, IDictionary>, pair.Key.transform.Cast<Transform>().ToList());
      } else {
        removeKeys.Add(pair.Key);
      }
    }
    foreach (var key in removeKeys) {
      tree.Remove(key);
    }
    foreach (var child in source) {
      if (!tree.ContainsKey(child.gameObject)) tree[child.gameObject] = null;
    }
  }

  /// <summary>
  /// A lower GUI.depth draws in front, so the overlay sits just behind the command-line UI. The
  /// styles copy GUI.skin, which can only be read inside OnGUI, so they are built on the first pass
  /// and guarded by backgroundStyle alone.
  /// </summary>
  void OnGUI_Initialize() {
    GUI.depth = CommandLineUI.Instance.guiDepth + 1;
    if (backgroundStyle == null) {
      backgroundStyle = new GUIStyle() {
        padding = new RectOffset(5, 5, 5, 5)
      };
      boxStyle = new GUIStyle(GUI.skin.box) {
        alignment = TextAnchor.UpperLeft,
        padding = new RectOffset(10, 10, 10, 10),
        margin = new RectOffset(5, 5, 5, 5),
      };
      buttonStyle = new GUIStyle(GUI.skin.button) {
        alignment = TextAnchor.UpperLeft,
        wordWrap = false
      };
      labelStyle = new GUIStyle(GUI.skin.label) {
        wordWrap = false
      };
      windowTitleStyle = new GUIStyle(GUI.skin.label) {
        contentOffset = new Vector2(0, -5)
      };
      windowStyle = new GUIStyle(GUI.skin.window) {
        padding = new RectOffset(10, 10, 0, 10)
      };
      headerStyle = new GUIStyle(GUI.skin.window) {
        padding = new RectOffset(10, 10, 5, 5)
      };
    }
  }

  /// <summary>
  /// When minimized, only the header with a "+" button is drawn, and a click on it sets minimized
  /// to false. In full mode, the drag handle is a RepeatButton from 10 units inside the hierarchy
  /// pane's right edge to 15 beyond it. It reports true while held, which the Swipe handler set up
  /// in Start reads. guiHandler runs after the main area so the layer dialog draws over both panes.
  /// </summary>
  void OnGUI() {
    OnGUI_Initialize();
    GUI.matrix = guiMatrix;
    if (minimized) {
      GUILayout.BeginArea(guiRect, backgroundStyle);
      CommandLine.ReapplyVirtualMouse();
      OnGUI_ApplyColor(backgroundColor, () => GUILayout.BeginHorizontal(headerStyle, GUILayout.MinWidth(1)));
        minimized = !GUILayout.Button("+", GUILayout.Width(25));
        GUILayout.Space(10);
        GUILayout.Label("<b>Inspector</b>", GUILayout.Width(70));
      GUILayout.EndHorizontal();
      GUILayout.EndArea();
      return;
    }

    GUILayout.BeginArea(guiRect, backgroundStyle);
    CommandLine.ReapplyVirtualMouse();
    OnGUI_ApplyColor(backgroundColor, () => GUILayout.BeginHorizontal(headerStyle));
      minimized = GUILayout.Button("-", GUILayout.Width(25));
      GUILayout.Space(10);
      GUILayout.Label("<b>Inspector</b>", GUILayout.Width(60));
      GUILayout.Space(10);
      lockControl = GUILayout.Toggle(lockControl, " Lock Control");
      GUILayout.Space(15);
      GUILayout.Label("Alpha:", GUILayout.Width(40));
      GUILayout.Space(5);
      GUILayout.BeginVertical();
        GUILayout.Space(5);
        backgroundColor.a = GUILayout.HorizontalSlider(backgroundColor.a, 0, 1, GUILayout.MaxWidth(240));
      GUILayout.EndVertical();
      GUILayout.FlexibleSpace();
    GUILayout.EndHorizontal();
    GUILayout.Space(5);
    GUILayout.BeginHorizontal(GUILayout.MaxWidth(Screen.width));
      OnGUI_ApplyColor(backgroundColor, () => GUILayout.BeginVertical(windowStyle, GUILayout.Width(HierarchyWidth), GUILayout.MaxHeight(Screen.height)));
        OnGUI_Hierarchy();
      GUILayout.EndVertical();
      var handleRect = GUILayoutUtility.GetLastRect();
      handleRect.x = handleRect.xMax - 10f;
      handleRect.width = 25f;
      pressDragHandle = GUI.RepeatButton(handleRect, GUIContent.none, GUIStyle.none);
      GUILayout.Space(5);
      OnGUI_ApplyColor(backgroundColor, () => GUILayout.BeginVertical(windowStyle, GUILayout.MaxWidth(Screen.width), GUILayout.MaxHeight(Screen.height)));
        OnGUI_Inspector();
      GUILayout.EndVertical();
    GUILayout.EndHorizontal();
    GUILayout.EndArea();

    if (guiHandler != null) guiHandler();
    // The invisible button uses raw screen coordinates and comes after every other control, so it
    // catches mouse clicks that those controls left unused.
    if (lockControl) {
      GUI.matrix = Matrix4x4.identity;
      CommandLine.ReapplyVirtualMouse();
      GUI.Button(new Rect(0, 0, Screen.width, Screen.height), GUIContent.none, GUIStyle.none);
    }

    // With nothing focused, lastFocus is reset so the next field to take focus is recorded.
    if (GUI.GetNameOfFocusedControl() == string.Empty) lastFocus = null;
  }

  /// <summary>
  /// An empty search shows the search type as grey placeholder text and a disabled-looking X. The
  /// tree or the results are chosen by lastSearch, so a typed search replaces the tree only after
  /// the next refresh, up to a second later.
  /// </summary>
  void OnGUI_Hierarchy() {
    GUILayout.Label(" <b>Hierarchy</b>", windowTitleStyle);
    GUILayout.BeginHorizontal();
      searchType = (SearchType) GUILayoutExt.ComboBox((int) searchType, Enum.GetNames(typeof(SearchType)), "Search", 10);
      search = GUILayout.TextField(search, GUILayout.MaxWidth(Screen.width));
      if (string.IsNullOrEmpty(search)) GUI.Label(GUILayoutUtility.GetLastRect(), string.Format(" <color=grey>{0}</color>", searchType));
      if (string.IsNullOrEmpty(search)) GUILayout.Label("<color=grey>X</color>", GUI.skin.button);
      else if (GUILayout.Button("X")) search = string.Empty;
    GUILayout.EndHorizontal();
    GUILayout.Space(10);
    scrollPosition[0] = GUILayoutExt.BeginScrollView(scrollPosition[0]);
    CommandLine.ReapplyVirtualMouse();
    if (string.IsNullOrEmpty(lastSearch)) {
      OnGUI_DrawTree(roots, 0);
    } else {
      OnGUI_DrawSearchResult(searchResult);
    }
    GUILayoutExt.EndScrollView(false);
    CommandLine.ReapplyVirtualMouse();
    GUIUtility.GetControlID(FocusType.Passive);
    // The button covers the scroll view's rect and comes after the list's buttons, so while
    // control is locked, a click on empty list space clears the selection.
    if (lockControl && GUI.Button(GUILayoutUtility.GetLastRect(), GUIContent.none, GUIStyle.none)) {
      targetGameObject = null;
      watchComponent.Clear();
    }
  }

  /// <summary>
  /// Draws the selected object's header, tag and layer, then one box per component, then the Add
  /// Component picker. Edits are written back only when OnGUI_Property returns a value that
  /// _Differs from the current one.
  /// </summary>
  void OnGUI_Inspector() {
    GUILayout.Label(" <b>Inspector</b>", windowTitleStyle);
    if (targetGameObject == null) {
      scrollPosition[1] = GUILayoutExt.BeginScrollView(scrollPosition[1]);
      GUILayout.Label("\u2003No GameObjects selected.", labelStyle);
      GUILayoutExt.EndScrollView(true);
      return;
    }

    scrollPosition[1] = GUILayoutExt.BeginScrollView(scrollPosition[1]);
    CommandLine.ReapplyVirtualMouse();
    GUILayout.BeginVertical(boxStyle);
      GUILayout.BeginHorizontal();
        // The toggle shows activeSelf and applies its result on every pass.
        targetGameObject.SetActive(GUILayout.Toggle(targetGameObject.activeSelf, string.Format(" <b>{0}</b>", targetGameObject.name)));
        GUILayout.FlexibleSpace();
        var watchButtonLabel = " <b>>_</b><color=#00000000>__</color>";
        var watchButtonCommand = "call CommandLine.target";
        // Sets CommandLine.target to the selected object, runs the command text with
        // CommandLine.Execute, then focuses the command-line UI with the same text.
        if (GUILayout.Button(watchButtonLabel)) {
          CommandLine.target = targetGameObject;
          CommandLine.Execute(watchButtonCommand);
          CommandLineUI.Instance.Focus(watchButtonCommand);
        }
      GUILayout.EndHorizontal();
      GUILayout.BeginHorizontal();
        var newTag = OnGUI_Property("Tag", targetGameObject.tag, 80);
        if (newTag != null && targetGameObject.tag != newTag.ToString()) {
          // Unity throws when the tag is not defined, and the exception is swallowed, so an
          // unknown tag is silently ignored.
          try {
            targetGameObject.tag = newTag.ToString();
          } catch { }
        }
        GUILayout.Space(20);
        var newLayerName = OnGUI_Property("Layer", LayerMask.LayerToName(targetGameObject.layer), 80);
        // NameToLayer returns -1 for an unknown name, so unknown text changes nothing. The name
        // differs from the current layer only on the pass where the field loses focus, so the
        // dialog is set up once per edit.
        var newLayer = newLayerName == null ? -1 : LayerMask.NameToLayer(newLayerName.ToString());
        if (newLayer >= 0 && targetGameObject.layer != newLayer) {
          if (targetGameObject.transform.childCount > 0) {
            var changeLayerGUIContent = new GUIContent(string.Format("\nDo you want to set layer to \"<b>{0}</b>\" for all child objects as well?\n", newLayerName));
            var changeLayerWindowWidth = 400f;
            var changeLayerWindowHeight = GUI.skin.label.CalcHeight(changeLayerGUIContent, changeLayerWindowWidth) + 60f;
            // Centres the dialog in GUI units. With guiRect 960 wide and the 400-wide dialog, x is
            // (960 - 400) / 2 = 280.
            windowRect = new Rect((guiRect.width - changeLayerWindowWidth) / 2, (guiRect.height - changeLayerWindowHeight) / 2, changeLayerWindowWidth, changeLayerWindowHeight);
            var maskRect = new Rect(-10, -10, Screen.width + 20, Screen.height + 20);
            var windowID = GUIUtility.GetControlID(FocusType.Passive);
            guiHandler = () => {
              GUI.depth = int.MinValue;
              GUI.Box(maskRect, GUIContent.none);
              windowRect = GUI.ModalWindow(windowID, windowRect, id => {
                GUILayout.Label(changeLayerGUIContent);
                GUILayout.BeginHorizontal();
                  if (GUILayout.Button("Yes, change children")) {
                    guiHandler = null;
                    // Passing true also includes inactive descendants.
                    foreach (var child in targetGameObject.GetComponentsInChildren<Transform>(true)) {
                      child.gameObject.layer = newLayer;
                    }
                  }
                  if (GUILayout.Button("No, this object only")) {
                    guiHandler = null;
                    targetGameObject.layer = newLayer;
                  }
                  if (GUILayout.Button("Cancel")) guiHandler = null;
                GUILayout.EndHorizontal();
                GUI.DragWindow();
              }, "<b>Change Layer</b>");
            };
          } else {
            targetGameObject.layer = newLayer;
          }
        }
      GUILayout.EndHorizontal();
    GUILayout.EndVertical();
    foreach (var component in targetGameObject.GetComponents<Component>()) {
      // Only components whose hideFlags is exactly HideInInspector are skipped.
      if (component.hideFlags == HideFlags.HideInInspector) continue;
      var componentID = component.GetInstanceID();
      GUILayout.BeginVertical(boxStyle);
        GUILayout.BeginHorizontal();
          // Sets a missing entry to false so the lookups below cannot fail.
          watchComponent[componentID] = watchComponent.ContainsKey(componentID) && watchComponent[componentID];
          if (component.GetType() == typeof(Transform)) {
            if (GUILayout.Button(watchTransform ? "-" : "+", GUILayout.Width(25))) watchTransform = !watchTransform;
          } else if (GUILayout.Button(watchComponent[componentID] ? "-" : "+", GUILayout.Width(25))) {
            watchComponent[componentID] = !watchComponent[componentID];
          }
          GUILayout.Space(5);
          // Components with an "enabled" property get a header toggle, whose result is written
          // back on every pass. That is why the property list below skips "enabled".
          var enabledProperty = component.GetType().GetProperty("enabled");
          if (enabledProperty != null) {
            enabledProperty.SetValue(component, GUILayout.Toggle((bool) enabledProperty.GetValue(component, null), string.Format( " <b>{0}</b>", component.GetType().Name)), null);
          } else {
            GUILayout.Label(string.Format("<b>{0}</b>", component.GetType().Name));
          }
          GUILayout.FlexibleSpace();
          if (component.GetType() != typeof(Transform)) {
            if (GUILayout.Button(watchButtonLabel)) {
              CommandLine.target = component;
              CommandLine.Execute(watchButtonCommand);
              CommandLineUI.Instance.Focus(watchButtonCommand);
            }
            if (GUILayout.Button("<b>x</b>", GUILayout.Width(25))) {
              // Unity delays Destroy until the end of the frame, so the component is still drawn
              // in this pass.
              Destroy(component);
            }
          }
        GUILayout.EndHorizontal();
        if (component.GetType() == typeof(Transform)) {
          if (watchTransform) {
            var transform = component as Transform;
            // The P, R and S buttons reset position and rotation to zero and scale to one. The
            // Vector4 result converts to Vector3, dropping w.
            transform.localPosition = OnGUI_Vector(transform.localPosition, "P", Vector3.zero);
            transform.localEulerAngles = OnGUI_Vector(transform.localEulerAngles, "R", Vector3.zero);
            transform.localScale = OnGUI_Vector(transform.localScale, "S", Vector3.one);
          }
        } else if (watchComponent[componentID]) {
          if (component.GetType().GetFields().Length > 0) {
            OnGUI_Indent(20f, () => {
              // GetFields() with no arguments lists the public fields of the type. Exceptions from
              // a getter, setter or conversion are swallowed so one bad member does not stop the
              // rest.
              foreach (var field in component.GetType().GetFields()) {
                try {
                  var fieldValue = field.GetValue(component);
                  var newValue = OnGUI_Property(field.Name, fieldValue);
                  // The comparison is by value. OnGUI_Property returns null while its field is
                  // focused, so writes happen only once the field is not being edited.
                  if (newValue != null && _Differs(fieldValue, newValue)) {
                    if (newValue is string) {
                      // Committed text is parsed to the member's type with a TypeDescriptor
                      // converter. For example, "5" becomes an int 5 for an int field.
                      field.SetValue(component, TypeDescriptor.GetConverter(field.FieldType).ConvertFromString(newValue.ToString()));
                    } else {
                      field.SetValue(component, newValue);
                    }
                  }
                } catch { }
              }
            });
          }
          if (component.GetType().GetProperties().Length > 0) {
            OnGUI_Indent(20f, () => {
              foreach (var property in component.GetType().GetProperties()) {
                // Obsolete properties are skipped, along with the two enabled flags already
                // handled in the header.
                if (property.IsDefined(typeof(ObsoleteAttribute), true) || property.Name == "enabled" || property.Name == "isActiveAndEnabled") continue;
                try {
                  var propertyValue = property.GetValue(component, null);
                  var newValue = OnGUI_Property(property.Name, propertyValue);
                  if (newValue != null && _Differs(propertyValue, newValue)) {
                    if (newValue is string) {
                      property.SetValue(component, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromString(newValue.ToString()), null);
                    } else {
                      property.SetValue(component, newValue, null);
                    }
                  }
                } catch { }
              }
            });
          }
        }
      GUILayout.EndVertical();
    }
    GUILayout.Space(5);
    GUILayout.BeginHorizontal();
      GUILayout.FlexibleSpace();
      GUILayout.BeginVertical();
      if (GUILayout.Button("Add Component", GUILayout.Width(200))) {
        // The toggle runs through CDaemon.CallAfterOneFrame, and on opening it sets a very large
        // scroll y to move the inspector toward its end, where the picker appears.
        CDaemon.CallAfterOneFrame(() => {
          if (addingComponent = !addingComponent) scrollPosition[1].y = 999999;
        });
      }
      if (addingComponent) {
        if (allComponentNames == null) {
          // Names of Component subclasses from UnityEngine's core assembly and the executing
          // assembly. They are deduplicated by short name and sorted.
          allComponentNames = typeof(Component).Assembly.GetTypes().Union(Assembly.GetExecutingAssembly().GetTypes()).Where(x => x.IsSubclassOf(typeof(Component))).Select(x => x.Name).Distinct().OrderBy(x => x).ToList();
        }
        // A key seen on KeyDown is passed to the list box on the following Repaint pass and then
        // cleared, so the list box gets it once.
        if (Event.current.type == EventType.KeyDown) {
          searchComponentTextKeyCode = Event.current.keyCode;
        } else if (Event.current.type == EventType.Repaint && searchComponentTextKeyCode != KeyCode.None) {
          GUILayoutExt.comboBoxKeyCode = searchComponentTextKeyCode;
          searchComponentTextKeyCode = KeyCode.None;
        }
        searchComponentText = GUILayout.TextField(searchComponentText);
        var textFieldRect = GUILayoutUtility.GetLastRect();
        // Case-insensitive substring match; componentIndex indexes this filtered array.
        var filteredComponentNames = allComponentNames.Where(x => x.IndexOf(searchComponentText, StringComparison.OrdinalIgnoreCase) >= 0).ToArray();
        // The int cast truncates, so guiScale 1.5 gives 6.
        componentIndex = GUILayoutExt.ListBox(componentIndex, filteredComponentNames, true, (int) (10 / guiScale), GUILayout.Width(200));
        if (GUILayoutExt.comboBoxView.submitted && Event.current.type == EventType.Repaint) {
          addingComponent = false;
          if (targetGameObject) targetGameObject.AddComponent(filteredComponentNames[componentIndex]);
        }
        // A touch that starts outside both the list box and the text field closes the picker and
        // drops keyboard focus.
        if (Swipe.Instance.state == Swipe.states.touch_began && Event.current.type == EventType.Repaint) {
          var startTouchGui = GUIUtility.ScreenToGUIPoint(Swipe.Instance.startPosition);
          if (!GUILayoutExt.comboBoxView.lastRect.Contains(startTouchGui) && !textFieldRect.Contains(startTouchGui)) {
            addingComponent = false;
            GUI.FocusControl(string.Empty);
          }
        }
      }
      GUILayout.EndVertical();
      GUILayout.FlexibleSpace();
    GUILayout.EndHorizontal();
    GUILayout.Space(5);
    GUILayoutExt.EndScrollView(true);
  }

  /// <summary>
  /// Shows the results as a flat list indented by 30 to match leaf rows. Destroyed entries are
  /// skipped, inactive ones are grey and the selected one is blue. Colours are reset after each
  /// row.
  /// </summary>
  void OnGUI_DrawSearchResult(List<GameObject> list) {
    foreach (var o in list) {
      if (o == null) continue;
      if (!o.activeSelf) GUI.contentColor = Color.gray;
      if (targetGameObject == o) GUI.backgroundColor = Color.blue;
      GUILayout.BeginHorizontal();
        GUILayout.Space(30f);
        var content = new GUIContent(o.name);
        if (GUILayout.Button(content, buttonStyle, GUILayout.Width(buttonStyle.CalcSize(content).x))) {
          // Selecting resets fold states and inspector scrolling and drops focus, so an edit field
          // that was open does not carry over to the new object.
          targetGameObject = o;
          watchComponent.Clear();
          scrollPosition[1] = Vector2.zero;
          GUI.FocusControl(string.Empty);
        }
      GUILayout.EndHorizontal();
      GUI.contentColor = GUI.backgroundColor = Color.white;
    }
  }

  /// <summary>
  /// Each pass sorts a copy of a level's pairs by name, skipping destroyed keys. Rows are indented
  /// 35 per depth level. The recursion uses the value from the copied pair, so an expand or
  /// collapse shows up on the next pass.
  /// </summary>
  void OnGUI_DrawTree(Dictionary<GameObject, IDictionary> tree, int depth) {
    if (tree == null) return;
    var sortedKeys = new List<KeyValuePair<GameObject, IDictionary>>();
    foreach (var pair in tree) {
      if (pair.Key != null) sortedKeys.Add(pair);
    }
    sortedKeys.Sort((a, b) => a.Key.name.CompareTo(b.Key.name));
    foreach (var pair in sortedKeys) {
      if (!pair.Key.activeSelf) GUI.contentColor = Color.gray;
      if (targetGameObject == pair.Key) GUI.backgroundColor = Color.blue;
      GUILayout.BeginHorizontal();
        GUILayout.Space(depth * 35);
        if (pair.Key.transform.childCount > 0) {
          if (GUILayout.Button(pair.Value == null ? "+" : "-", GUILayout.Width(25))) {
            // Collapsing sets the value to null, which discards the expansion state of deeper
            // levels.
            if (pair.Value != null) tree[pair.Key] = null;
            else {
              tree[pair.Key] = new Dictionary<GameObject, IDictionary>();
              foreach (Transform child in pair.Key.transform) tree[pair.Key][child.gameObject] = null;
            }
          }
          GUILayout.Space(1);
        } else {
          // Leaves get 30 units of space to line up with the width of the fold button.
          GUILayout.Space(30f);
        }
        var content = new GUIContent(pair.Key.name);
        if (GUILayout.Button(content, buttonStyle, GUILayout.Width(buttonStyle.CalcSize(content).x))) {
          targetGameObject = pair.Key;
          watchComponent.Clear();
          scrollPosition[1] = Vector2.zero;
          GUI.FocusControl(string.Empty);
        }
      GUILayout.EndHorizontal();
      GUI.contentColor = GUI.backgroundColor = Color.white;
      OnGUI_DrawTree(pair.Value as Dictionary<GameObject, IDictionary>, depth + 1);
    }
  }

  /// <summary>
  /// Accepts a boxed Vector2, Vector3 or Vector4 and always returns a Vector4, with unused
  /// components left at 0 from the new array. The caller converts the result back. Four components
  /// are stacked vertically, while two or three sit side by side with a 10-unit gap.
  /// </summary>
  Vector4 OnGUI_Vector(object value, string name = null, Vector4? reset = null) {
    var values = new float[4];
    var dimension = value is Vector2 ? 2 : value is Vector3 ? 3 : 4;
    Vector4 vector = value is Vector2 ? (Vector4) (Vector2) value : value is Vector3 ? (Vector4) (Vector3) value : (Vector4) value;
    GUILayout.BeginHorizontal(GUILayout.MaxWidth(name == null ? 300 : Screen.width), GUILayout.MinWidth(200));
    if (name != null && GUILayout.Button(name, GUILayout.Width(25))) {
      vector = reset == null ? Vector4.zero : reset.Value;
      GUI.FocusControl(string.Empty);
    }
    GUILayout.Space(name == null ? 0 : 10);
    if (dimension > 3) {
      GUILayout.BeginVertical();
    }
    for (int i = 0; i < dimension; i++) {
      GUILayout.BeginHorizontal();
        GUILayout.Space(i == 0 || dimension > 3 ? 0 : 10);
        GUILayout.Label("XYZW"[i].ToString(), labelStyle, GUILayout.Width(12));
        // Using the control ID as the name relies on IMGUI giving the same IDs when the same
        // controls are drawn in the same order on each pass.
        var controlName = GUIUtility.GetControlID(FocusType.Keyboard).ToString();
        GUI.SetNextControlName(controlName);
        if (!inputs.ContainsKey(controlName)) {
          inputs[controlName] = vector[i].ToString();
        }
        var focused = GUI.GetNameOfFocusedControl() == controlName;
        // A focused field shows the text being typed, and any other field shows the live value.
        // The parsed value is returned on every pass, so "abc" keeps the current component while
        // "1.5" applies at once. float.TryParse uses the current culture.
        inputs[controlName] = GUILayout.TextField(focused ? inputs[controlName].ToString() : vector[i].ToString(), GUILayout.MaxWidth(Screen.width), GUILayout.MinWidth(200 / dimension));
        if (!float.TryParse(inputs[controlName].ToString(), out values[i])) values[i] = vector[i];
      GUILayout.EndHorizontal();
    }
    if (dimension > 3) {
      GUILayout.EndVertical();
    }
    GUILayout.EndHorizontal();
    return new Vector4(values[0], values[1], values[2], values[3]);
  }

  /// <summary>
  /// Toggles and vectors return their value on every pass. Text fields return null while focused
  /// and their text otherwise. For example, with speed = 3 the field returns "3", which _Differs
  /// finds unchanged. While "5" is typed it returns null. On the pass where focus leaves the field,
  /// value becomes "5", which the caller then parses and writes.
  /// </summary>
  object OnGUI_Property(string name, object value, float minWidth = 200) {
    object newValue = null;
    GUILayout.BeginHorizontal();
      GUILayout.Label(name, labelStyle);
      GUILayout.Space(minWidth > 100 ? 10 : 0);
      GUILayout.FlexibleSpace();
      if (value is bool) {
        newValue = GUILayout.Toggle((bool) value, GUIContent.none, GUILayout.MinWidth(minWidth), GUILayout.MaxWidth(300));
      } else if (value is Vector2 || value is Vector3 || value is Vector4) {
        newValue = OnGUI_Vector(value);
        if (value is Vector2) newValue = (Vector2) (Vector4) newValue;
        else if (value is Vector3) newValue = (Vector3) (Vector4) newValue;
      } else {
        try {
          // Collections are flattened with CommandLine.Flatten before display, except strings and
          // Animation.
          if (value is IEnumerable && !(value is string) && !(value is Animation)) {
            value = CommandLine.Flatten(value);
          }
          var controlName = GUIUtility.GetControlID(FocusType.Keyboard).ToString();
          GUI.SetNextControlName(controlName);
          bool focused = GUI.GetNameOfFocusedControl() == controlName;
          if (focused && lastFocus == null) {
            lastFocus = controlName;
          } else if (!focused && lastFocus == controlName) {
            lastFocus = null;
            value = inputs[controlName].ToString();
          }
          inputs[controlName] = GUILayout.TextField(focused ? inputs[controlName].ToString() : (value == null ? "null" : value.ToString()), GUILayout.MinWidth(minWidth), GUILayout.MaxWidth(300));
          newValue = focused ? null : inputs[controlName];
        } catch (Exception ex) {
          // Any exception while drawing this property is shown as red text in place of the field.
          GUILayout.Label(string.Format("<color=red>{0}</color>", ex));
        }
      }
    GUILayout.EndHorizontal();
    return newValue;
  }

  /// <summary>
  /// A null action draws nothing.
  /// </summary>
  void OnGUI_Indent(float pixels, Action drawGUI) {
    if (drawGUI == null) return;
    GUILayout.BeginHorizontal();
      GUILayout.Space(pixels);
      GUILayout.BeginVertical();
        drawGUI();
      GUILayout.EndVertical();
    GUILayout.EndHorizontal();
  }

  static bool _Differs(object oldValue, object newValue) {
    // Text from an edit field is compared with the text the field shows for the current value.
    if (newValue is string) return newValue.ToString() != (oldValue == null ? "null" : oldValue.ToString());
    // Non-text values such as toggles and vectors compare with Equals, so an unchanged value is
    // not written back.
    return !Equals(oldValue, newValue);
  }

  /// <summary>
  /// Only the Begin call runs under the colour, so the alpha slider tints the group backgrounds
  /// while the content drawn afterwards uses the restored colour.
  /// </summary>
  void OnGUI_ApplyColor(Color color, Action drawGUI) {
    if (drawGUI == null) return;
    var backup = GUI.color;
    GUI.color = color;
    drawGUI();
    GUI.color = backup;
  }
}
