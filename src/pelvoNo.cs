/*
 * Stores account name, password, UID and key in PlayerPrefs under fixed keys, and holds a bind
 * state in memory. Each property reads or writes its key directly, so values persist across
 * sessions until DeleteAll removes all four keys and saves.
 */
using UnityEngine;

public class pelvoNo
{
    public enum BindState
    {
        Unknow,
        NoneBind,
        Binded
    }

    static BindState _BindType = BindState.Unknow;


    public static string Username
    {
        // A key that was never set reads as an empty string.
        get { return PlayerPrefs.GetString("Username_Dorvinex"); }
        set { PlayerPrefs.SetString("Username_Dorvinex", value); }
    }

    public static string Password
    {
        get
        { return PlayerPrefs.GetString("Password_Dorvinex"); }
        set
        { PlayerPrefs.SetString("Password_Dorvinex", value); }
    }

    public static string UID
    {
        get { return PlayerPrefs.GetString("UID_Dorvinex"); }
        set { PlayerPrefs.SetString("UID_Dorvinex", value); }
    }
    public static string Key
    {
        get
        { return PlayerPrefs.GetString("Key_Dorvinex"); }
        set
        { PlayerPrefs.SetString("Key_Dorvinex", value); }
    }

    public static string Redirect_Uri
    {
        get { return @"http://game-login.example:36111/login/pelvono"; }
    }

    public static void DeleteAll()
    {
        PlayerPrefs.DeleteKey("Username_Dorvinex");
        PlayerPrefs.DeleteKey("Password_Dorvinex");
        PlayerPrefs.DeleteKey("UID_Dorvinex");
        PlayerPrefs.DeleteKey("Key_Dorvinex");
        // Save writes the deletions to storage now instead of waiting for application exit.
        PlayerPrefs.Save();
    }

    public static BindState BindType
    {
        // Not persisted: starts as Unknow on every launch.
        get { return _BindType; }
        set { _BindType = value; }
    }


}
