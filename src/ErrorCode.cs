/// <summary>
/// Error code of a server reply (WebMsg.ErrorCode), read from the reply's "errorcode" int; a
/// missing field reads as 0, which is None (success). Network is set by the client when the
/// request itself failed.
/// </summary>
public enum ErrorCode
{
    Network = -1,
    None = 0,
    Unknown = 1,
    Version = 2,	// client too old: the store page is shown
    Session = 3,
    Logical = 4,
    Fail = 5,
    Already = 6,
}
