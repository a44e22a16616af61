/*
 * Three-choice box: each button runs its callback if one is set, then destroys the box's
 * GameObject, so a box handles one choice.
 */
using UnityEngine;
using System;

public class UIExpeditionRefreshBox : MonoBehaviour {

    public UILabel InfoLabel;
    public UILabel JumpOkLabel;
    private Action _jumpOK;
    private Action _normalOK;

    public Action JumpOK { get { return _jumpOK; } set {  _jumpOK = value; } }
    public Action NormalOK { get { return _normalOK; } set { _normalOK = value; } }
    // Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void OnJumpOKClick()
    {
        if (JumpOK != null)
            JumpOK();
        Leave();
    }

    public void OnNormalOKClick()
    {
        if (NormalOK != null)
            NormalOK();
        Leave();
    }

    public void OnCancelClick()
    {
        Leave();
    }

    void Leave()
    {
        // Destroy takes effect at the end of the frame, after the callback has run.
        Destroy(this.gameObject);
    }
}
