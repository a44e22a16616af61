/// <summary>
/// Kind of an announcement (Table/Announcement).
/// </summary>
public enum AnnouncementKind
{
    Common = 0,
}
