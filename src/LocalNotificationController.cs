using UnityEngine;
using System;

public class LocalNotificationController
{
    private static ILocalNotification _implement = null;

    private static ILocalNotification implement
    {
        get
        {
            if (_implement == null)
            {
                CommandLine.commandHandler += CommandHandler;
#if UNITY_IPHONE && !UNITY_EDITOR
                _implement = new LocalNotificationIOS();
#elif UNITY_ANDROID && !UNITY_EDITOR
                _implement = new LocalNotificationAndroid();
#elif UNITY_EDITOR
                _implement = new LocalNotificationEditor();
#else
                _implement = new LocalNotificationNone();
#endif
            }
            return _implement;
        }
    }

    public static void Send(int id, string msg, int seconds)
    {
        Send(id, msg, DateTime.Now.AddSeconds(seconds));
    }

    public static void Send(int id, string msg, DateTime dateTime)
    {
        Cancel(id);
        Debug.Log(string.Format("LocalNotificationController.Send({0}, \"{1}\", {2})", id, msg, dateTime));
        implement.DoSend(id, msg, dateTime);
    }

    public static void Cancel(int id)
    {
        Debug.Log(string.Format("LocalNotificationController.Cancel({0})", id));
        implement.DoCancel(id);
    }

    public static void CancelAll()
    {
        Debug.Log("LocalNotificationController.CancelAll()");
        implement.DoCancelAll();
    }

    public static string Dump()
    {
        Debug.Log("LocalNotificationController.Dump()");
        return implement.DoDump();
    }

    private static bool CommandHandler(string[] cmd)
    {
        if (cmd[0] == "?")
        {
            CommandLine.Help("notification | nt", "Tools for local notifications.");
        }
        else
        {
            if (cmd[0].ToLower() == "notification" || cmd[0].ToLower() == "nt")
            {
                string usage = "Usage: notification {add <id> <msg> <seconds> | addui <id> <uiContentId> <seconds> | del <id> | delall | dump}";
                if (cmd.Length >= 2)
                {
                    if (cmd[1].ToLower() == "add")
                    {
                        if (cmd.Length == 5)
                        {
                            try
                            {
                                LocalNotificationController.Send(Convert.ToInt32(cmd[2]), cmd[3], Convert.ToInt32(cmd[4]));
                            }
                            catch (System.Exception exception)
                            {
                                Debug.Log(exception.Message);
                            }
                        }
                        else
                        {
                            Debug.Log("Usage: notification add <id> <msg> <seconds>");
                        }
                    }
                    else if (cmd[1].ToLower() == "addui")
                    {
                        if (cmd.Length == 5)
                        {
                            try
                            {
                                LocalNotificationController.Send(Convert.ToInt32(cmd[2]), CommonData.Text(Convert.ToInt32(cmd[3])), Convert.ToInt32(cmd[4]));
                            }
                            catch (System.Exception exception)
                            {
                                Debug.Log(exception.Message);
                            }
                        }
                        else
                        {
                            Debug.Log("Usage: notification addui <id> <uiContentId> <seconds>");
                        }
                    }
                    else if (cmd[1].ToLower() == "del")
                    {
                        if (cmd.Length == 3)
                        {
                            LocalNotificationController.Cancel(Convert.ToInt32(cmd[2]));
                        }
                        else
                        {
                            Debug.Log("Usage: notification del <id>");
                        }
                    }
                    else if (cmd[1].ToLower() == "delall")
                    {
                        LocalNotificationController.CancelAll();
                    }
                    else if (cmd[1].ToLower() == "dump")
                    {
                        Debug.Log(LocalNotificationController.Dump());
                    }
                    else
                    {
                        Debug.Log(usage);
                    }
                }
                else
                {
                    Debug.Log(usage);
                }
                return true;
            }
        }
        return false;
    }
}
