using UnityEngine;

/// <summary>
/// Tags a reward model with its card so a long press can open the card details.
/// </summary>
public class DailyReward_Model : MonoBehaviour {

    public Game.Card card;
	// Use this for initialization
	void Start () 
    {
	    
	}
	
	// Update is called once per frame
	void Update () 
    {
	    
	}
}
