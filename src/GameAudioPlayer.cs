using UnityEngine;

/// <summary>
/// One sound channel of GameAudioManager: its own AudioSource on the manager object, so the
/// manager can mute or restore every channel by setting Volume.
/// </summary>
public class GameAudioPlayer : MonoBehaviour
{
	private AudioSource m_Source;

	public float Volume
	{
		get { return Source.volume; }
		set { Source.volume = Mathf.Clamp01(value); }
	}

	private AudioSource Source
	{
		get
		{
			if (m_Source == null)
			{
				m_Source = gameObject.AddComponent<AudioSource>();
			}
			return m_Source;
		}
	}

	private void OnDestroy()
	{
		if (m_Source != null)
		{
			Destroy(m_Source);
		}
		m_Source = null;
	}
}
