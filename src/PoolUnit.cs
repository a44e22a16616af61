/*
 * Gives a pooled effect a lifetime. Play clears and restarts every particle system under it, and
 * Update counts _Time down. When the time runs out while the object is active, Update stops the
 * particles and deactivates the object so the pool can reuse it.
 */
using UnityEngine;

public class PoolUnit : MonoBehaviour {

	/// <summary>
	/// SFXPools sets this before each reuse. It is not reset here.
	/// </summary>
	public	float	_Time = 1.0f;
	
	void Update () 
	{
		_Time -= Time.deltaTime;	//默認是1
		if( gameObject.activeSelf && _Time < 0.0f )
		{
			_Stop();
			gameObject.SetActive(false);
		}
	}

	public void Play()
	{
		ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>(true);
		for( int i = 0 ; i < systems.Length ; ++i )
		{
			if( systems[i] != null )
			{
				// Clearing first removes particles left over from the last use before the effect
				// plays again.
				systems[i].Clear(true);
				systems[i].Play(true);
			}
		}
	}
	
	void _Stop () 
	{
		ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>(true);
		foreach( ParticleSystem system in systems )
		{
			if( system != null )
			{
				system.Stop(true);
			}
		}
	}
}
