using System;

/// <summary>
/// Platform back end of local notifications (see LocalNotificationController).
/// </summary>
public interface ILocalNotification
{
    void DoSend(int id, string msg, DateTime dateTime);
    void DoCancel(int id);
    void DoCancelAll();
    string DoDump();
}
