/*
 * Sets this object's renderer material render queue to an NGUI source queue plus Depth, so the
 * particles draw relative to that widget. Start applies it once unless Init already has. Update
 * reapplies it whenever the source queue or Depth changes and copies the result into QueueDepth.
 */
using UnityEngine;

public class SetParticleDepth : MonoBehaviour {
	
	public int Depth = 5;
	private int oldDepth;
	private int oldQueue;
	Material mMat;
	
	public UISprite sprite;
	public UITexture texture;
	public UIPanel panel;
	
	Renderer ren;
	
	public int QueueDepth = 0;
	
	private bool setover= false;
	
	// Update is called once per frame
	void Update ()
	{
		
		if(getNowQueue()!=oldQueue || oldDepth!=Depth){
			
			oldQueue = getNowQueue();
			oldDepth = Depth;
			
			if(ren==null){
				ren = transform.renderer;
			}
			
			if(ren!=null && ren.sharedMaterial!=null){
				// Reading renderer.material gives this renderer its own material instance, so
				// other users of the shared material keep their queue.
				ren.material.renderQueue = oldQueue +Depth;
				QueueDepth = ren.material.renderQueue;
			}
		}
	}
	
	void Start () {
		if(!setover){
			if(ren==null){
				ren = transform.renderer;
			}
			
			if(ren!=null && ren.sharedMaterial!=null){
				ren.material.renderQueue = getNowQueue()+Depth;
				QueueDepth = ren.material.renderQueue;
			}
		}
	}
	
	public void Init(){

		if(ren==null){
			ren = transform.renderer;
		}
		
		if(ren!=null && ren.sharedMaterial!=null){
			ren.material.renderQueue = getNowQueue()+Depth;
			QueueDepth = ren.material.renderQueue;
		}
		
		setover = true;
	}
	
	/// <summary>
	/// Tries the sprite first, then the texture, then a panel found from the transform. Whichever
	/// source supplies a draw call clears the other references. When a sprite or texture has no
	/// draw call yet, 3000 is returned. For example, a draw call queue of 3005 with Depth 5 gives
	/// 3010.
	/// </summary>
	int getNowQueue(){
		
		if(sprite!=null){

				if(sprite.drawCall!=null){
					texture = null;
					panel = null;
					return sprite.drawCall.renderQueue;
				}
		}else if(texture!=null){

				if(texture.drawCall!=null){
					sprite = null;
					panel = null;
					return texture.drawCall.renderQueue;
				}
		}else{
			if(panel==null){
				panel = UIPanel.Find(transform, true, gameObject.layer);
			}
			return panel.startingRenderQueue;
		}
		
		return 3000;
	}
	
	void OnDestroy(){
		if(mMat!=null){
			Destroy(mMat);
		}
	}
}
