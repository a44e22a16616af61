/*
 * When renderQueue changes, copies the shared material of each ParticleSystem renderer under this
 * object into a new material with that queue and assigns the copy.
 */
using UnityEngine;
using System.Collections.Generic;

public class SetRenderQueue : MonoBehaviour {
	
	public int renderQueue = 3000;
	private int oldrenderQueue;
	Material mMat;
	
	// Update is called once per frame
	void Update () {
		// oldrenderQueue starts at 0, so the first Update applies the queue unless renderQueue is
		// 0.
		if(oldrenderQueue!=renderQueue){
			
			oldrenderQueue = renderQueue;
			
			List<Renderer> ps = new List<Renderer>();
			
			if(ps.Count==0){
				ParticleSystem[]  objs = transform.gameObject.transform.GetComponentsInChildren<ParticleSystem>();
				foreach (ParticleSystem p in objs){
					if(p!=null){
						ps.Add(p.renderer);
					}
				}
			}
			
			foreach(Renderer r in ps){
				
			if(r!=null){
				
				mMat = new Material(r.sharedMaterial);
				mMat.renderQueue = renderQueue;
				
				r.material = mMat;
			}
	}
	}

}

	void OnDestroy(){
		if(mMat!=null){
			Destroy(mMat);
		}
	}
}
