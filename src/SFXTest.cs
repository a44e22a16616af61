/*
 * Scene test that plays one pose on Character and spawns the SFX prefab on it once the pose
 * reaches WaitTime. It also pauses or resumes the game through PauseController when the pose
 * passes PauseTime.
 */
using UnityEngine;

public class SFXTest : MonoBehaviour {
	private PauseController		pauseController;
	
	public string				Pose = string.Empty;
	public GameObject			Character;
	public GameObject			SFX;
	public float				WaitTime;
	public bool					Loop = true;
	
	private bool bPlaySFX;
	private float PrePoseTime;
	
	private bool PrePause;
	public bool	Pause;
	public float PauseTime;
	
	AnimationState PoseState = null;
	
	// Use this for initialization
	void Start ()
	{
		if( Pose != string.Empty )
		{
			Character.animation.wrapMode = WrapMode.Loop;
			Character.animation.CrossFade( Pose );
		}
		pauseController = PauseController.Instance;
		PrePause = Pause;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Does nothing until every field is set, the pose exists on the character, and Loop is on.
		if( Character == null || SFX == null || Pose == string.Empty || Character.animation[Pose] == null || Loop == false )
		{
			return;
		}

		if( PoseState == null )
		{
			Character.animation.Stop();
			PoseState = Character.animation.CrossFadeQueued( Pose, 0.0f, QueueMode.PlayNow );
			PoseState.wrapMode = WrapMode.Once;
			bPlaySFX = false;
			// Starting below 0 lets a PauseTime of 0 still count as crossed on the first frame.
			PrePoseTime = -1.0f;
		}
		if( PoseState )
		{
			if( PoseState.time >= WaitTime && bPlaySFX == false )
			{
				_BindSFX();
				bPlaySFX = true;
			}
			if( pauseController && PrePause != Pause )
			{
				// Pausing waits for the frame in which pose time crosses PauseTime, for example
				// 0.48 then 0.52 for a PauseTime of 0.5; resuming takes effect at once.
				if( PrePoseTime <= PauseTime && PoseState.time >= PauseTime )
				{
					pauseController.PauseGame( Pause );
					PrePause = Pause;
				}
				if( Pause == false )
				{
					pauseController.PauseGame( Pause );
					PrePause = Pause;
				}
			}
			PrePoseTime = PoseState.time;
		}
	}

	private void	_BindSFX()
	{
		GameObject	obj = (GameObject)Instantiate( SFX );
		if( obj )
		{
			// The effect lasts as long as the pose clip and is parented to the character at its
			// position and facing.
			Destroy( obj, PoseState.length );
			
			Transform			transf = null;
			
			transf = Character.transform;
			obj.transform.forward = Character.transform.forward;
			obj.transform.position = transf.position;
			obj.transform.parent = transf;
		}
	}
	
	/// <summary>
	/// Depth-first search of the whole hierarchy below transf, returning the first object with that
	/// name, or null if none matches.
	/// </summary>
	private Transform _FindSubTransform( Transform transf, string name )
	{
		foreach( Transform trans in transf )
		{
			if( trans.gameObject.name == name )
			{
				return( trans );
			}
			Transform find = _FindSubTransform( trans, name );
			if( find )
			{
				return( find );
			}
		}
		return( null );
	}
}
