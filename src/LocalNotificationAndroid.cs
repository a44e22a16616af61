/*
 * Schedules and cancels Android local notifications by creating a new Java sender object for each
 * call. Cancel-all and dump have no Java counterpart here and only log or return a notice.
 */
using UnityEngine;
using System;

public class LocalNotificationAndroid : ILocalNotification
{
    static string className = "com.QualeZa.UnityPlugin.LocalPushNotification.Sender";

    public void DoSend(int id, string msg, DateTime dateTime)
    {
        AndroidJavaObject up = new AndroidJavaObject(className);
        up.Call("SetText", msg);     
        // The delay is whole seconds from now, truncated: a time 90.7 s ahead becomes 90, and a
        // time already past gives a negative number.
        up.Call("SetTimer", (int)(dateTime - DateTime.Now).TotalSeconds);
        up.Call("Send", id);
    }

    public void DoCancel(int id)
    {
        AndroidJavaObject up = new AndroidJavaObject(className);
        up.Call("Cancel", id);
    }

    public void DoCancelAll()
    {
        Debug.Log("No implement to cancel all loacal notifications in Android");
    }

    public string DoDump()
    {
        return "No implement to dump loacal notifications in Android";
    }
}
