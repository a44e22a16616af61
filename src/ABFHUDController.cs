using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Battle HUD switchboard on the main controller. m_HUDObjects holds the HUD parts by the IDs the
/// tutorial and AVG tables use (1 HP, 2 SP, 3 PC head, 4 and 5 member heads, 6 joystick, 7 switch,
/// 8 attack, 9 dodge, 10 skill, 11 level option, 12 mission, 13 time, 14 kill, 15 group skill,
/// 16 fever, 17 camp, 18 auto fight, 19 mission background, 20 drop); index 0 is unused.
/// Also shows the full-screen banners (round, fight, KO, win...) under HUD_Screen.
/// </summary>
public class ABFHUDController : MonoBehaviour
{
	public GameObject[] m_HUDObjects = new GameObject[21];

	/// <summary>
	/// IDs shown by the last HUDDisplay; null while everything is shown.
	/// </summary>
	private HashSet<int> _shown = null;

	private GameObject _pScreenObj;

	/// <summary>
	/// Shows every HUD part at the start of a battle.
	/// </summary>
	public void SetStartHUD()
	{
		HUDDisplay(string.Empty);
	}

	/// <summary>
	/// Shows only the listed HUD IDs (separated by ';' or ',') and hides the others; an empty
	/// list shows them all. Text that is not a number is ignored.
	/// </summary>
	public void HUDDisplay(string hudIdList)
	{
		_shown = null;
		if (!string.IsNullOrEmpty(hudIdList) && hudIdList.Trim() != "0")
		{
			_shown = new HashSet<int>();
			foreach (string part in hudIdList.Split(new char[] { ';', ',', '|' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int id;
				if (int.TryParse(part.Trim(), out id))
					_shown.Add(id);
			}
		}

		for (int i = 1; i < m_HUDObjects.Length; ++i)
		{
			if (m_HUDObjects[i] != null)
				m_HUDObjects[i].SetActive(IsButtonActive(i));
		}
	}

	public bool IsButtonActive(int hudId)
	{
		return _shown == null || _shown.Contains(hudId);
	}

	/// <summary>
	/// Puts the banner at path on HUD_Screen, replacing the one shown before. A time above 0
	/// removes it after that many seconds; 0 keeps it until DestroyScreenObj or the next banner.
	/// </summary>
	public void ShowScreenObj(string path, float time)
	{
		DestroyScreenObj();

		GameObject prefab = Resources.Load(path) as GameObject;
		if (prefab == null)
		{
			Debug.LogWarning("ABFHUDController: no screen object " + path);
			return;
		}

		GameObject parent = GameObject.Find("HUD_Screen");
		GameObject obj = parent != null ? NGUITools.AddChild(parent, prefab) : Instantiate(prefab) as GameObject;
		_pScreenObj = obj;

		if (time > 0f)
		{
			CDaemon.DelayCall(time, () =>
			{
				if (obj)
				{
					Destroy(obj);
				}
			});
		}
	}

	public void DestroyScreenObj()
	{
		if (_pScreenObj)
		{
			Destroy(_pScreenObj);
		}
		_pScreenObj = null;
	}

	void OnDestroy()
	{
		_pScreenObj = null;
	}
}
