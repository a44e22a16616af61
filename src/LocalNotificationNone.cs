/*
 * Used on platforms without notification support. Each operation only logs a notice, and dump
 * returns its notice as the result instead of logging it.
 */
using UnityEngine;
using System;

public class LocalNotificationNone : ILocalNotification
{
    public void DoSend(int id, string msg, DateTime dateTime)
    {
        Debug.Log("It is not supported to send a loacal notification in this platform");
    }

    public void DoCancel(int id)
    {
        Debug.Log("It is not supported to cancel a loacal notification in this platform");
    }

    public void DoCancelAll()
    {
        Debug.Log("It is not supported to cancel all loacal notifications in this platform");
    }

    public string DoDump()
    {
        return "It is not supported to dump loacal notifications in this platform";
    }
}
