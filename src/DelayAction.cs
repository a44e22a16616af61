/*
 * Runs one stored callback once, after a countdown in seconds driven by this component's per-frame
 * update or at once through CallAction; either way the action is then cleared so it runs only
 * once.
 */
using System;
using UnityEngine;

public class DelayAction : MonoBehaviour {

	private float _fTimer;
	private Action _action;

	public void AddAction (float time, Action action) {
		_fTimer = time;
		_action = action;
	}

	public void CallAction() {
		if(_action == null) return;

		_action();
		_action = null;
	}
	
	// Update is called once per frame
	void Update () {
		if(_fTimer <= 0f || _action == null) return;
		
		_fTimer -= Time.deltaTime;
		if(_fTimer <= 0f) {
			CallAction();
		}
	}
}
