using UnityEngine;

/// <summary>
/// Marks the contents view of the team (contingent) pages; the page looks it up on its contents.
/// </summary>
public class ShieldPageContents : MonoBehaviour
{
}
