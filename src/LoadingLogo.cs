/*
 * Turns the object about z by -22.5 degrees for each whole 0.06 seconds elapsed, so a slow frame
 * catches up with several steps and the rest of the time carries over.
 */
using UnityEngine;


public class LoadingLogo : MonoBehaviour {
    float tTemp = 0;
    float fT = 0.06f;
    float fAngle = 22.5f;

    void Start() {
    }

    void Update() {
        tTemp += Time.deltaTime;
        int pass = (int)(tTemp / fT);
        if (0 < pass) {
            tTemp -= (pass * fT);
            transform.Rotate(0, 0, -(pass * fAngle));
        }
    }
}
