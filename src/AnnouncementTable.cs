/*
 * Loads announcement rows from a table file and filters them by kind and by time window.
 * AnnouncementTable creates one AnnouncementInfo per row in _MakeEntry, and the base table then
 * fills it through Serialize. GetTypeOfAnnouncements keeps the entries of one kind whose window
 * contains the current server time, in load order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AnnouncementInfo : GUtEntry
{
    public AnnouncementKind m_Kind;
    public string m_Announcement = string.Empty;

    private DateTimeOffset m_StartTime;
    public DateTimeOffset StartTime {
        get {
            return m_StartTime;
        }
        set {
            m_StartTime = value;
        }
    }

    private DateTimeOffset m_EndTime;
    public DateTimeOffset EndTime {
        get {
            return m_EndTime;
        }
        set {
            m_EndTime = value;
        }
    }

    /// <summary>
    /// Columns are read in fixed order: text, kind, start, end. If a date fails to parse, the error
    /// is logged with the offending column, and the time fields not yet set keep their default
    /// value; a bad start therefore leaves both at DateTimeOffset.MinValue, so IsAvaliable is
    /// false.
    /// </summary>
    public override void Serialize(string[] row)
    {
        int i = -1;
        m_Announcement = row[++i];
        m_Kind = (AnnouncementKind)_ToInt32(row, ++i, 0);
        try {
            m_StartTime = DateTimeOffset.Parse(row[++i]);
            m_EndTime = DateTimeOffset.Parse(row[++i]);
        }
        catch (FormatException) {
            Debug.LogError(string.Format("{0} is not in the correct format.", row[i]), null);
        }
    }

    public bool IsAvaliable
    {
        // The window is half-open: an entry becomes available at StartTime and stops at EndTime.
        get {
            DateTimeOffset now = ServerTime.Now;
            return now >= m_StartTime && now < m_EndTime;
        }
    }
}

public class AnnouncementTable : GUtTable
{
    private List<AnnouncementInfo> m_Data = new List<AnnouncementInfo>();
    public AnnouncementTable(string fn) : base(fn) { }

    protected override GUtEntry _MakeEntry(string key)
    {
        // The key is ignored, so every row is appended, and rows with duplicate keys become
        // separate entries.
        var anno = new AnnouncementInfo();
        m_Data.Add(anno);
        return anno;
    }

    public List<AnnouncementInfo> Data
    {
        get {
            return m_Data;
        }
    }

    public List<AnnouncementInfo> GetTypeOfAnnouncements(AnnouncementKind kind)
    {
        return m_Data.Where(x => x.m_Kind == kind && x.IsAvaliable).ToList();
    }
}
