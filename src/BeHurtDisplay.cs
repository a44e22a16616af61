/*
 * Flashes a red-style hurt tint on an object's skinned meshes for maxTime seconds by swapping in a
 * hurt material and driving its "_Hurt" float from a coroutine. Start requires all the renderers
 * to share one main texture, and removes the component otherwise. The BECOVER_* messages from
 * BeCoverDisplay choose between the textured hurt material and a covered variant. When the flash
 * ends in the covered state, hide() sends BEHURT_HIDE_MSG so BeCoverDisplay puts its cover
 * material back.
 */
using UnityEngine;
using System.Collections;

public class BeHurtDisplay : MonoBehaviour {

	private const float				power				= 0.5f;
	private const float 			fadeInTime			= 0.1f;
	private const float				fadeOutTime			= 0.3f;
	private const float				maxTime				= 0.4f;
	
	private const float 			fadeInTimeInverse	= 1.0f/fadeInTime;
	private const float 			fadeOutTimeInverse	= 1.0f/fadeOutTime;

	private Renderer[]				originalRen;
	private Material[]				originalMat;
    
    private Material                correctMat;
	private Material[]              hurtMat;
	private float 					time;
	private bool					bShow;
	
    //---------------------------------------------
	void OnDestroy() {
		MRelease.ClearAllObjectPoint( this );
	}

	//---------------------------------------------
	void OnDisable() {
		// Restores the materials if the object is disabled mid-flash, so the renderers do not keep
		// the hurt material.
		if (bShow) {
			hide();
		}
	}

	//---------------------------------------------
	void Start () {
		originalRen = transform.GetComponentsInChildren<SkinnedMeshRenderer>();
		originalMat = new Material[ originalRen.Length ];
		Texture tex = null;
        Texture tmpTex = null;
		for (int i = 0; i < originalMat.Length; i++) {
			originalMat[i] = originalRen[i].sharedMaterial;
            if (!originalMat[i].HasProperty("_MainTex")) {
                Debug.LogWarning(gameObject.name + " dont have texture.");
                Destroy(this);
                return;
            }
            tmpTex = originalMat[i].mainTexture;
            // Only one hurt material is built, so every renderer must use the same main texture.
            if (tex != null && tex != tmpTex)
            {
                Debug.LogWarning(gameObject.name + " dont have the same texture.");
                Destroy(this);
                return;
            }

            tex = tmpTex;
		}
		
		// Index 0 is the textured hurt material and index 1 is the covered variant; correctMat
		// points at whichever is current.
		hurtMat = new Material[ 2 ];
		hurtMat[ 0 ] = Instantiate( Resources.Load( "Hurt/hurt_Diffuse" ) ) as Material;
		hurtMat[ 0 ].mainTexture = tex;

		hurtMat[ 1 ] = Instantiate( Resources.Load( "Hurt/hurt_beCover" ) ) as Material;

        correctMat = hurtMat[0];
	}
		
	//---------------------------------------------
	IEnumerator Fade() {
		while (true) {
			time += Time.deltaTime;
			if (time > maxTime) {
				hide();
				break;
			}
			// The value ramps up for 0.1s, then falls back over 0.3s to reach 0 at maxTime. For
			// example, time 0.05 gives 0.05*10*0.5 = 0.25, and time 0.25 gives 0.15*3.33*0.5 =
			// 0.25.
			float value = time > fadeInTime ? (maxTime-time)*fadeOutTimeInverse*power : time*fadeInTimeInverse*power;
			correctMat.SetFloat("_Hurt", value );
			yield return null;
		}
	}

	//---------------------------------------------
	public void show() {
		if (!gameObject.activeSelf) return;
		// Resetting time while a flash is running restarts it without starting a second coroutine.
		time = 0;
		if (!bShow) {
			for (int i = 0; i < originalRen.Length; i++) {
				originalRen[i].sharedMaterial = correctMat;
			}
			StartCoroutine( Fade() );
		}
		bShow = true;
	}
	void hide() {
		bShow = false;
		// When covered, the original materials are not restored; BeCoverDisplay is asked to
		// reapply the cover material instead.
		if (correctMat != hurtMat[0]) {
			SendMessage("BEHURT_HIDE_MSG", SendMessageOptions.DontRequireReceiver);
			return;
		}
        for (int i = 0; i < originalRen.Length; i++) {
            originalRen[i].sharedMaterial = originalMat[i];
        }
    }
    void BECOVER_SHOW_MSG() {
        correctMat = hurtMat[0];
    }
    void BECOVER_HIDE_MSG() {
        correctMat = hurtMat[1];
    }

} // BeHurtDisplay
