/*
 * Singleton that keeps a stack of key-bind components. After each registration or removal, it
 * enables only the components in the same group as the latest entry and disables the rest. While
 * CourseManager reports training enabled, it disables every entry instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIKeyBindManager : MonoBehaviour {

	private static UIKeyBindManager _instance;
	
	public interface KeyBindComponent{

		void Enable(bool enable);
		
		GameObject Target { get; }
		
		GameObject BelongGroup { get; }
	}
	
	private List<KeyBindComponent> kbcStake = new List<KeyBindComponent>();
	
	public static UIKeyBindManager Instance
	{
		get{
			return _instance; 
		}
	}
	
	void Awake()
	{   
		// A second manager removes only its own component; the first instance stays.
		if (_instance != null)
			Destroy(this);
		else
			_instance = this;
	}
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	public void RegisterComponent(KeyBindComponent kbc)
	{
		kbcStake.Add(kbc);
		UpdateStakeState();
	}
	public void RemoveComponent(KeyBindComponent kbc){
		kbcStake.Remove(kbc);
		UpdateStakeState();
	}
	
	private void UpdateStakeState()
	{	
		KeyBindComponent tmpKBC = kbcStake.Count > 0 ? kbcStake[kbcStake.Count - 1] : null;
		
		// With an empty stack, nothing is toggled, so components keep whatever state they last
		// had.
		if(tmpKBC == null)
		return;
		
		for(int i = 0; i < kbcStake.Count; ++i){
			if(CourseManager.Instance != null && CourseManager.Instance.TrainingEnable)
				kbcStake[i].Enable(false);
			else if(kbcStake[i] != null){	
				// Groups are compared by GameObject reference; a listener with no group set
				// reports its own GameObject.
				if(tmpKBC.BelongGroup == kbcStake[i].BelongGroup){
					kbcStake[i].Enable(true);
				}else{
					kbcStake[i].Enable(false);
				}
			}
		}
	}
	
	public void UpdateState(){
		UpdateStakeState();
	}
}
