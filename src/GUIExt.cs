/*
 * Routes GUI drawing requested from any OnGUI call into per-depth GUIExt components hosted on one
 * hidden GameObject that survives scene loads. During the Layout event a callback runs once with a
 * transparent color, and its registration on the component for GUI.depth - 1 is handed to
 * CDaemon.CallAfterOneFrame. Other event types just run the callback. Each component clears its
 * callbacks through CDaemon at frame end and destroys itself in LateUpdate once it has none.
 * Lazily built 1x1 white and transparent textures are also exposed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class GUIExt : MonoBehaviour
{
    public GUIExt()
    {

    }

    /// <summary>
    /// Built on first use and rebuilt if destroyed, because Unity's bool test on a destroyed Object
    /// is false. Apply(false, true) uploads it without mipmaps and drops the CPU-side copy.
    /// </summary>
    public static Texture2D transparentPixel
    {
        get
        {
            if (!_transparentPixel)
            {
                _transparentPixel =
                    new Texture2D(1, 1, TextureFormat.ARGB32, false)
                    {
                        name = "transparentPixel",
                        hideFlags = HideFlags.HideAndDontSave
                    };
                _transparentPixel.SetPixels(new Color[] { new Color(0f, 0f, 0f, 0f) });
                _transparentPixel.Apply(false, true);
            }

            return _transparentPixel;
        }
    }

    public static Texture2D pixel
    {
        get
        {
            if (!_pixel)
            {
                _pixel =
                    new Texture2D(1, 1, TextureFormat.ARGB32, false)
                    {
                        name = "whitePixel",
                        hideFlags = HideFlags.HideAndDontSave
                    };
                _pixel.SetPixels(new Color[] { Color.white });
                _pixel.Apply(false, true);
            }

            return _pixel;
        }
    }

    private static Texture2D _transparentPixel;

    private static Texture2D _pixel;

    private static bool initialized = false;

    private static GameObject gameObjectInstance;



    /// <summary>
    /// Runs its body once, creating the host object on which every GUIExt component is added.
    /// </summary>
    private static void Initialize()
    {
        if(initialized)
            return;
        initialized = true;

        gameObjectInstance =
            new GameObject("#GUIExt") { hideFlags = HideFlags.HideInHierarchy };
        DontDestroyOnLoad(gameObjectInstance);
    }

    /// <summary>
    /// Keyed by drawing depth; a destroyed component stays in the map until it is replaced.
    /// </summary>
    private static Dictionary<int, GUIExt> guiDict =
        new Dictionary<int, GUIExt>();

    public static void OnGUI(Action callback)
    {
        Initialize();

        // Event.current is null outside GUI event processing, so the check enforces the calling
        // context.
        if (Event.current == null)
            throw new Exception("You can only call GUI functions from inside OnGUI.");

        if (callback != null)
        {
            if (Event.current.type != EventType.Layout)
            {
                callback();
            }
            else
            {
                // Running with a fully transparent color lets the callback take part in layout
                // without visible output.
                var TempColor = new Color(0f, 0f, 0f, 0f);
                var OldColor = GUI.color;
                GUI.color = TempColor;
                callback();
                GUI.color = OldColor;

                // One below the caller's depth, so the component draws in front of the caller;
                // called at depth 0, the key is -1.
                int depth = GUI.depth - 1;
                // The second test catches entries whose component was destroyed in LateUpdate.
                if (guiDict.ContainsKey(depth) == false ||
                    !guiDict[depth])
                {
                    guiDict[depth] = gameObjectInstance.AddComponent<GUIExt>();
                    guiDict[depth].guiDepth = depth;
                }

                CDaemon.CallAfterOneFrame(() =>
                {
                    guiDict[depth].guiCallback += callback;
                });
            }
        }
    }

    private int guiDepth = 1;
    event Action guiCallback;
    /// <summary>
    /// The predicate always returns true, so the event is cleared repeatedly and callbacks must be
    /// registered again to keep drawing.
    /// </summary>
    void Start()
    {
        CDaemon.WhileCallOnFrameEnd(
            () => true,
            () =>
            {
                guiCallback = null;
            });
    }

    /// <summary>
    /// A component with no registered callbacks destroys itself; OnGUI then creates a new one for
    /// that depth.
    /// </summary>
    void LateUpdate()
    {
        if(guiCallback == null)
            Destroy(this);
    }

    void OnGUI()
    {
        if (guiCallback != null)
        {
            // Each delegate runs separately so that each one gets its own full-screen layout area.
            var callbackList = guiCallback.GetInvocationList();
            foreach (var item in callbackList)
            {
                _OnGUI((Action) item);
            }
        }
    }

    void _OnGUI(Action callback)
    {
        var OldSkin = GUI.skin;

        { // 不能让拉伸宽高，导致布局绞接
            GUILayout.BeginArea(new Rect(0,0, Screen.width, Screen.height));
            GUILayout.BeginHorizontal();
            GUILayout.BeginVertical();


            callback();


            GUILayout.EndVertical();
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.EndArea();

        }
        

        // State is reset after every callback so one callback's skin, color, matrix or enabled
        // changes don't leak into the next.
        GUI.depth = guiDepth;

        GUI.skin = OldSkin;
        GUI.enabled = true;
        GUI.matrix = Matrix4x4.identity;

        Color TempColor = Color.white;

        GUI.backgroundColor = TempColor;
        GUI.contentColor = TempColor;
        GUI.color = TempColor;
    }

    private Rect screenRect;
}
