/*
 * Fills each test1 and test2 grid with 15 to 24 coin sprites, and on a growing delay moves one
 * coin at a time from each test1 grid to the test2 grid at the same index.
 */
using UnityEngine;

public class Robbers : MonoBehaviour {
	public GameObject[] test1;
	public GameObject[] test2;
	public GameObject moneys;
	private float number = 0.15f;
	private float times =1.7f;
	// Use this for initialization
	void Start () {
		for (int i =0 ; i <test1.Length;i++)
		{
			// Random.Range with ints excludes the upper bound, so each grid gets 15 to 24 coins,
			// all drawn at depth i + 1.
			int random = Random.Range (15,25);
			for(int index=0; index < random; index ++)
			{
				GameObject gold = NGUITools.AddChild(test1[i], moneys);
				gold.GetComponent<UISprite>().depth = i+1;
			}
			test1[i].GetComponent<UIGrid>().repositionNow = true;
		}
		for (int i =0 ; i <test2.Length;i++)
		{
			int random = Random.Range (15,25);
			for(int index=0; index < random; index ++)
			{
				GameObject gold = NGUITools.AddChild(test2[i], moneys);
				gold.GetComponent<UISprite>().depth = i+1;
			}
			test2[i].GetComponent<UIGrid>().repositionNow = true;
		}
	}
	
	/// <summary>
	/// Removes the last coin of each non-empty test1 grid and adds one to the matching test2 grid,
	/// so test2 must be at least as long as test1.
	/// </summary>
	void DeletSprite(){

		for (int i =0 ; i <test1.Length;i++)
		{
			if(test1[i].transform.childCount>0)
			{
			Destroy(test1[i].transform.GetChild(test1[i].transform.childCount-1).gameObject);
			GameObject gold = NGUITools.AddChild(test2[i], moneys);
			test2[i].GetComponent<UIGrid>().repositionNow = true;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Each frame schedules another DeletSprite with delay 0.15 × times: 0.255 s on the first
		// frame, 0.405 s on the next, growing by 0.15 s per frame.
		Invoke ("DeletSprite", number*times);
		times ++;
	}
}
