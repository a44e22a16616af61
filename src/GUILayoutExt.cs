using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Immediate-mode helpers for the debug windows: scroll views that scroll by dragging a finger
/// (Swipe), a combo box, a list box picked with the keys or a click, and a draggable window.
/// Each keeps what the last one did (lastScrollView, comboBoxView, windowView) for the caller.
/// </summary>
public static class GUILayoutExt
{
    public class ScrollView
    {
        public Vector2 scrollPosition;
        /// <summary>
        /// The visible area of the view, in GUI coordinates.
        /// </summary>
        public Rect clipRect;
        /// <summary>
        /// True while a drag that started inside the view is scrolling it.
        /// </summary>
        public bool dragged;
        internal int id;
    }

    public class ComboBoxView
    {
        public bool opened;
        public Rect lastRect;
        /// <summary>
        /// True in the frame the list choice was confirmed (click or Return).
        /// </summary>
        public bool submitted;
    }

    public class WindowView
    {
        public Rect rect;
        public bool dragged;
    }

    public static ScrollView lastScrollView = new ScrollView();
    public static ComboBoxView comboBoxView = new ComboBoxView();
    public static WindowView windowView = new WindowView();
    /// <summary>
    /// A key handed over from a text field to the next list box (arrows move, Return submits).
    /// </summary>
    public static KeyCode comboBoxKeyCode = KeyCode.None;

    private static Stack<ScrollView> _scrollStack = new Stack<ScrollView>();
    private static Dictionary<int, ScrollView> _dragging = new Dictionary<int, ScrollView>();
    private static int _scrollId = 0;

    public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
    {
        return BeginScrollView(scrollPosition, GUIStyle.none, GUIStyle.none, options);
    }

    public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options)
    {
        if (Event.current.type == EventType.Layout && _scrollStack.Count == 0)
        {
            _scrollId = 0;
        }
        int id = ++_scrollId;
        ScrollView view;
        // A view being dragged keeps the position its drag gave it; others take the caller's.
        if (!_dragging.TryGetValue(id, out view))
        {
            view = new ScrollView();
            view.scrollPosition = scrollPosition;
        }
        view.id = id;
        _scrollStack.Push(view);
        GUILayout.BeginVertical(GUIStyle.none, options);
        return view.scrollPosition;
    }

    /// <summary>
    /// Closes the last view; with dragScroll set, a finger drag that started inside it scrolls it.
    /// </summary>
    public static void EndScrollView(bool dragScroll)
    {
        GUILayout.EndVertical();
        ScrollView view = _scrollStack.Count > 0 ? _scrollStack.Pop() : new ScrollView();
        int id = view.id;
        if (Event.current.type == EventType.Repaint)
        {
            view.clipRect = GUILayoutUtility.GetLastRect();
            view.dragged = false;
            if (dragScroll && Swipe.hasInstance)
            {
                Swipe swipe = Swipe.Instance;
                bool inside = view.clipRect.Contains(GUIUtility.ScreenToGUIPoint(swipe.startPosition));
                if (inside && swipe.state == Swipe.states.touch_moved)
                {
                    // Screen y grows upwards, GUI y downwards.
                    view.scrollPosition.x -= swipe.delta.x;
                    view.scrollPosition.y += swipe.delta.y;
                    view.scrollPosition.x = Mathf.Max(0f, view.scrollPosition.x);
                    view.scrollPosition.y = Mathf.Max(0f, view.scrollPosition.y);
                    view.dragged = true;
                }
            }
            if (view.dragged)
            {
                _dragging[id] = view;
            }
            else
            {
                _dragging.Remove(id);
            }
        }
        lastScrollView = view;
    }

    /// <summary>
    /// A button showing the chosen name (or the label when none is chosen); pressing it opens a
    /// list of at most maxVisible rows, and a pick closes it again.
    /// </summary>
    public static int ComboBox(int selected, string[] names, string label, int maxVisible)
    {
        string caption = selected >= 0 && selected < names.Length ? names[selected] : label;
        if (GUILayout.Button(caption))
        {
            comboBoxView.opened = !comboBoxView.opened;
        }
        if (comboBoxView.opened)
        {
            int picked = ListBox(selected, names, true, maxVisible);
            if (comboBoxView.submitted)
            {
                comboBoxView.opened = false;
            }
            return picked;
        }
        return selected;
    }

    /// <summary>
    /// A list of items of which one is chosen. A click chooses an item (and submits it when
    /// submitOnClick is set); comboBoxKeyCode moves the choice with the arrow keys, and Return
    /// submits it.
    /// </summary>
    public static int ListBox(int selected, string[] items, bool submitOnClick, int maxVisible, params GUILayoutOption[] options)
    {
        comboBoxView.submitted = false;
        if (items == null || items.Length == 0)
        {
            return 0;
        }
        selected = Mathf.Clamp(selected, 0, items.Length - 1);
        switch (comboBoxKeyCode)
        {
            case KeyCode.UpArrow:
                selected = Mathf.Max(0, selected - 1);
                break;
            case KeyCode.DownArrow:
                selected = Mathf.Min(items.Length - 1, selected + 1);
                break;
            case KeyCode.Return:
            case KeyCode.KeypadEnter:
                comboBoxView.submitted = true;
                break;
        }
        comboBoxKeyCode = KeyCode.None;
        // Rows are shown around the chosen one, maxVisible at most.
        int count = Mathf.Min(items.Length, Mathf.Max(1, maxVisible));
        int first = Mathf.Clamp(selected - count / 2, 0, items.Length - count);
        GUILayout.BeginVertical(GUIStyle.none, options);
        for (int i = first; i < first + count; ++i)
        {
            string text = i == selected ? "<b>" + items[i] + "</b>" : items[i];
            if (GUILayout.Button(text))
            {
                selected = i;
                if (submitOnClick)
                {
                    comboBoxView.submitted = true;
                }
            }
        }
        GUILayout.EndVertical();
        if (Event.current.type == EventType.Repaint)
        {
            comboBoxView.lastRect = GUILayoutUtility.GetLastRect();
        }
        return selected;
    }

    public static Rect Window(int id, Rect clientRect, GUI.WindowFunction func, string text)
    {
        windowView.dragged = false;
        windowView.rect = clientRect;
        Rect rect = GUI.Window(id, clientRect, func, text);
        if (!windowView.dragged)
        {
            windowView.rect = rect;
        }
        return windowView.rect;
    }

    /// <summary>
    /// Called inside the window function: a finger drag that started on the window moves it.
    /// </summary>
    public static void DragWindow(bool dragByFinger)
    {
        GUI.DragWindow();
        if (!dragByFinger || !Swipe.hasInstance || Event.current.type != EventType.Repaint)
        {
            return;
        }
        Swipe swipe = Swipe.Instance;
        if (swipe.state == Swipe.states.touch_moved && windowView.rect.Contains(GUIUtility.ScreenToGUIPoint(swipe.startPosition)))
        {
            windowView.rect.x += swipe.delta.x;
            windowView.rect.y -= swipe.delta.y;
            windowView.dragged = true;
        }
    }
}
