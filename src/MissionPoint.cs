/*
 * Marks a goal area: when a player character enters its trigger, it tells the fighting state on
 * the main_control object that the mission is complete, then destroys itself.
 */
using UnityEngine;

public class MissionPoint : MonoBehaviour {
    TELRIRELFightingState    _pFightingState;

	void Start () {
        GameObject _pFightingStateObj = GameObject.FindGameObjectWithTag("main_control");
        if (_pFightingStateObj)
        {
            _pFightingState = _pFightingStateObj.GetComponent<TELRIRELFightingState>();
        }
	}

    void OnDestroy() {
        _pFightingState = null;
    }
	
	void OnTriggerEnter(Collider other) {
        CharacterAttribute _pCharAttr = other.gameObject.GetComponent<CharacterAttribute>();

        // Destroying itself after the message means completion is sent once.
        if (_pCharAttr && _pCharAttr.IsPC && _pFightingState)
        {
            _pFightingState.SendMessage("_MissionCompleted", SendMessageOptions.DontRequireReceiver);
            Destroy(gameObject);
        }
	}
}
