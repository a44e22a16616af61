using System.Linq;
using UnityEngine;

public partial class MemoryProfiler : CDaemon<MemoryProfiler> {
	/// <summary>
	/// Lists every sampled category, biggest first, each one unfolding to its objects.
	/// </summary>
	void OnGUI_DetailArea(Rect screen) {
		scroll[1] = GUILayoutExt.BeginScrollView(scroll[1], GUILayout.MaxWidth(screen.width));
		foreach (var d in list.OrderByDescending(x => x.Value.TotalSize)) {
			d.Value.OnGUI(d.Key);
		}
		GUILayoutExt.EndScrollView(true);
	}
}
