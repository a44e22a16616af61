/*
 * Holds a money amount and screen position and reports them through OnMessageSFXPlay, with the
 * fixed values 2, 0 and 1 as the other arguments, whenever the component is disabled.
 */
using UnityEngine;

public class MoneyGain : MonoBehaviour {
    public delegate void OnFnMessageSFXPlay(int iSFX, int iMoney, int iQuility, Vector2 vPos, int iStars);
    public OnFnMessageSFXPlay OnMessageSFXPlay;
    public int      iMoney;
    public Vector2  vPos    = Vector2.zero;

    void OnDisable() {
        if (OnMessageSFXPlay != null) {
            OnMessageSFXPlay(2, iMoney, 0, vPos, 1);
        }
    }
	
    void OnDestroy() {
        MRelease.ClearAllObjectPoint(this);
    }
}
