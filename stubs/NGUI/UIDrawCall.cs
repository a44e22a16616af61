// Stands in for NGUI's UIDrawCall: the render batch of widgets (none is ever made, nothing is drawn).
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	public int renderQueue;
}
