/*
 * Holds the icon sprite and value label of one top-frame item, assigned in the editor.
 */
using UnityEngine;

public class TopFrameItem : MonoBehaviour {

	public UISprite Icon;

	public UILabel Value;
}
