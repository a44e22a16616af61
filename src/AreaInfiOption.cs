/*
 * Holds one area entry and its name label for AreaSelect's option buttons.
 */
using UnityEngine;
using Game;

public class AreaInfiOption : MonoBehaviour {
	public UILabel Name;
	
	public Game.AreaEntry info;
	
	void Start()
	{
	}
	
	void Update()
	{
		
	}
}
