/*
 * Shows a one-second floating buff label above a target, styled by buff type code. Each frame it
 * maps the stored world point through the main camera to screen space and then through the UI
 * camera back to world space. The anchor point is captured once, so it does not move with the
 * target afterwards.
 */
using UnityEngine;

public class BuffBoardController : MonoBehaviour {

	public UILabel buffLabel;
	public Transform buffTransform;

	public Color attackColor = Color.white;
	public Color attackEffect = Color.black;

	public Color damageColor = Color.yellow;
	public Color damageEffect = Color.black;

	public Color attackSpeedColor = Color.blue;
	public Color attackSpeedEffect = Color.black;

	public Color resistColor = Color.red;
	public Color resistEffect = Color.black;

	public float attacklScale = 1;
	public float damageScale = 1.2f;
	public float attackSpeedScale = 0.8f;
	public float resistScale = 1;

	private Camera _pUICamera;

	private Vector3 pos = Vector3.zero;

	void Start ()
	{
		// The UI camera is found only once, by tag.
		_pUICamera = GameObject.FindGameObjectWithTag ("UICamera").camera;
	}

	public void CreateBuffBoard (string text, int type, GameObject target)
	{
		if (string.IsNullOrEmpty (text))
			return;

		buffLabel.text = text;

		// The board is parented under the HUD root, and its scale is reset so the parent's scale
		// does not change its size.
		this.transform.parent = GameObject.Find ("HUD_Screen").transform;
		this.transform.localScale = Vector3.one;

		// Codes 201 to 204 pick the scale and colours; any other code keeps the prefab's current
		// label style.
		if (type == 201) {
			buffTransform.localScale = Vector3.one * attacklScale;
			buffLabel.color = attackColor;
			buffLabel.effectColor = attackEffect;

		} else if (type == 202) {
			buffTransform.localScale = Vector3.one * damageScale;
			buffLabel.color = damageColor;
			buffLabel.effectColor = damageEffect;

		} else if (type == 203) {
			buffTransform.localScale = Vector3.one * attackSpeedScale;
			buffLabel.color = attackSpeedColor;
			buffLabel.effectColor = attackSpeedEffect;

		} else if (type == 204) {
			buffTransform.localScale = Vector3.one * resistScale;
			buffLabel.color = resistColor;
			buffLabel.effectColor = resistEffect;
		}


		pos = target.transform.position;
	
		this.gameObject.SetActive (true);
		// The board removes itself after one second.
		Destroy (this.gameObject, 1f);
	}


	void Update ()
	{
		UpdatePosition ();
	}

	void UpdatePosition ()
	{
		// The anchor is raised 0.3 units, then projected to the screen and placed at that screen
		// point in UI space.
		transform.position = _pUICamera.ScreenToWorldPoint (Camera.main.WorldToScreenPoint (pos + new Vector3 (0, 0.3f, 0)));
	}



}
