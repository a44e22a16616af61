/*
 * Data record for one server bulletin, with a kind, display texts and links, and a Unix-time
 * window; IsAvaliable checks the server timestamp against that window.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// Bulletin entry from server.
/// </summary>
public class Bulletin
{
    public enum Kind
    {
        Common,
        Gacha,
        Friend,
        Equipment, 
        General,
        StoreActivity,
        Marquee,
        Silver,    // 白银宝箱开关.
        Pop,       // 首页弹出.
        /// <summary>
        /// Num follows the nine real kinds, so its value, 9, equals their count.
        /// </summary>
        Num
    }

    public long m_StartUnixTime, m_EndUnixTime;
    public Kind m_Kind;
    public string m_Content = string.Empty;
    public string m_HyperLink = string.Empty;
    public string m_PictureURL = string.Empty;
    public string m_ButtonText = string.Empty;
    public int m_id;

    public bool IsAvaliable {
        get {
            // Start is inclusive and end exclusive.
            long current = ServerTime.TimeStamp;
            return current >= m_StartUnixTime && current < m_EndUnixTime;
        }
    }
}
