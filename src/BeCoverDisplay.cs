/*
 * Swaps an object's skinned-mesh materials between their cached originals and a shared cover
 * material taken from BeCoverManager, and announces each swap to sibling components through
 * SendMessage. BeCoverManager decides when show() or hide() runs. BeHurtDisplay listens for the
 * two messages and can ask for the cover material to be put back.
 */
using UnityEngine;

public class BeCoverDisplay : MonoBehaviour {

	private Renderer[]		originalRen;
	private Material[]		originalMat;

	public int				matIdx = -1;
    public Transform        APControl;
    private BeCoverManager.TESTTYPE _type = BeCoverManager.TESTTYPE.UNKNOWN;
    
    public BeCoverManager.TESTTYPE type {
        get { return _type; }
        set {
            // Only the first assignment sticks, so the list register files this object under is
            // the same one unRegister later searches.
            if (_type == BeCoverManager.TESTTYPE.UNKNOWN)
                _type = value;
        }
    }

	//---------------------------------------------
	void OnDestroy() {
		MRelease.ClearAllObjectPoint( this );
	}

	//---------------------------------------------
	void Awake() {
        APControl = transform;
		originalRen = transform.GetComponentsInChildren<SkinnedMeshRenderer>();
		originalMat = new Material[ originalRen.Length ];
		for (int i = 0; i < originalMat.Length; i++) {
			// The shared materials are cached once so show() can restore them after hide() has
			// replaced them.
			originalMat[i] = originalRen[i].sharedMaterial;
		}
	}

    /// <summary>
    /// True while the cover material is applied; it turns repeated show() or hide() calls into
    /// no-ops, so each message is sent once per change.
    /// </summary>
    private bool oriBeCover = false;
    public void show() {
        if (oriBeCover) {
            for (int i = 0; i < originalRen.Length; i++) {
                originalRen[i].material = originalMat[i];
            }
            oriBeCover = false;
            SendMessage("BECOVER_SHOW_MSG", SendMessageOptions.DontRequireReceiver);
        }
    }
    public void hide() {
        if (!oriBeCover) {
            for (int i = 0; i < originalRen.Length; i++) {
                originalRen[i].material = BeCoverManager.Instance.coverMat[matIdx];
            }
            oriBeCover = true;
            SendMessage("BECOVER_HIDE_MSG", SendMessageOptions.DontRequireReceiver);
        }
    }
    /// <summary>
    /// Sent by BeHurtDisplay when a hurt flash ends while covered, so the cover material goes back
    /// on in place of the hurt material.
    /// </summary>
    private void BEHURT_HIDE_MSG() {
        for (int i = 0; i < originalRen.Length; i++) {
            originalRen[i].material = BeCoverManager.Instance.coverMat[matIdx];
        }
    }

}
