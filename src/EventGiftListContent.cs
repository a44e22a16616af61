/*
 * Holds inspector references for a gift list screen: a back button and the grid that lays out its
 * entries.
 */
using UnityEngine;


public class EventGiftListContent : MonoBehaviour
{

	public UIButton BackButton;
	public UIGrid Grid;

}
