/*
 * Simulates local notifications in the editor by sliding a box with the message down from the top
 * of the game view when its time comes. Each send starts a coroutine that stores the message in
 * the dictionary under its id and then waits. Cancelling removes the entry, and the waiting
 * coroutine reads that as its signal to stop.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;

public class LocalNotificationEditor : CDaemon<LocalNotificationEditor>, ILocalNotification
{
    private GUIStyle style;
    private Dictionary<int, KeyValuePair<DateTime, string>> messages = new Dictionary<int, KeyValuePair<DateTime, string>>();

    void OnGUI()
    {
        // GUI.skin is only usable inside OnGUI, so the style is captured here, and Schedule waits
        // until it is set before measuring the text.
        style = GUI.skin.box;
        GUI.depth = int.MinValue;
        if (onGuiHandler != null) onGuiHandler();
    }

    event Action onGuiHandler;

    IEnumerator Schedule(int id, string msg, DateTime dateTime)
    {
        messages[id] = new KeyValuePair<DateTime, string>(dateTime, msg);
        while (true)
        {
            if (!messages.ContainsKey(id)) yield break;
            if (DateTime.Now < messages[id].Key || style == null) yield return null;
            else break;
        }
        messages.Remove(id);
        float timepass = 0;
        float duration = 5;
        GUIContent content = new GUIContent(string.Format("\u2003{0}\u2003", msg));
        Vector2 size = style.CalcSize(content);
        Rect rect = new Rect((Screen.width - size.x) * 0.5f, -size.y, size.x, size.y);
        Action onGUI = () =>
        {
            // PingPong over half the duration slides the box in during the first 2.5 s and back
            // out by 5 s.
            rect.y = Mathf.SmoothStep(-size.y, 0, Mathf.PingPong(timepass += Time.smoothDeltaTime, duration / 2));
            GUI.Box(rect, content);
        };
        onGuiHandler += onGUI;
        while (timepass < duration) yield return null;
        onGuiHandler -= onGUI;
    }

    public void DoSend(int id, string msg, DateTime dateTime)
    {
        StartCoroutine(Schedule(id, msg, dateTime));
    }

    public void DoCancel(int id)
    {
        messages.Remove(id);
    }

    public void DoCancelAll()
    {
        messages.Clear();
    }

    public string DoDump()
    {
        StringBuilder sb = new StringBuilder();
        if (messages.Count == 0)
        {
            sb.Append("no local notifications found");
        }
        else
        {
            foreach (var pair in messages)
            {
                sb.AppendFormat("[{0}][{1}] {2}\n", pair.Key, pair.Value.Key, pair.Value.Value);
            }
        }
        return sb.ToString();
    }
}
