namespace GLib
{
    /// <summary>
    /// 日志级别
    /// </summary>
    public enum DebugLevel
    {
        Error,
    }
}
