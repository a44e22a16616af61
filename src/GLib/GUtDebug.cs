/*
 * Sends the message to the Unity console: Error goes to Debug.LogError, and every other level,
 * including values not named, goes to Debug.Log.
 */
namespace GLib
{
    /// <summary>
    /// 日志输出
    /// </summary>
    public static class GUtDebug
    {
        public static void Print(string sMessage, DebugLevel level)
        {
            switch (level)
            {
                case DebugLevel.Error:
                    UnityEngine.Debug.LogError(sMessage);
                    break;

                default:
                    UnityEngine.Debug.Log(sMessage);
                    break;
            }
        }
    }
}
