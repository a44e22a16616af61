using UnityEngine;

using Game;

/// <summary>
/// Field holder for the bonus purchase dialog; its logic is elsewhere.
/// </summary>
public class UIDPVPBuyBounusMessageBox : MonoBehaviour
{
	public UILabel Title;
	public UILabel Info;
	public UIGrid ItemGrid;
	public UIGrid AmountGrid;
	public GameObject AmountLabelPref;
	public UIButton BuyButtn;
	public UIButton CancelButton;
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
