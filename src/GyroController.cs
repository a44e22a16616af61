/*
 * Tilts UI elements by the device's gravity vector. Start enables the gyroscope, records this
 * object's origin, records every child of the UICamera object with its position, and copies the
 * current shift from other instances. LateUpdate recomputes the shift from gravity every frame. It
 * then offsets either this object or, when bIsFloatingThis is false, all recorded children from
 * their recorded origins.
 */
using UnityEngine;
using System.Collections.Generic;

public class GyroController : MonoBehaviour
{
    //移动倍率
    public static float fScaleFactor = 20f;
    //根据横竖屏交换xy
    public static bool bXY = true;

    /// <summary>
    /// Range only limits the Inspector slider; LateUpdate can write larger values.
    /// </summary>
    [Range(-0.01f, 0.01f)]
    public float xShift;

    [Range(-0.01f, 0.01f)]
    public float yShift;

    public bool bIsFloatingThis = true;

    List<Transform> _pOtherTransforms = new List<Transform>();
    List<Vector3> _vOtherOrignPos = new List<Vector3>();
    public Vector3 thisOriginPos = Vector3.zero;
    public Vector3 thisOriginLocPos = Vector3.zero;

    void Start()
    {
        Input.gyro.enabled = true;
        
        thisOriginPos = this.transform.position;
        thisOriginLocPos = this.transform.localPosition;
        GameObject goUICamera = GameObject.FindGameObjectWithTag("UICamera");
        if (goUICamera == null)
            return;
        for (int i = 0; i < (goUICamera.transform.childCount); ++i)
        {
            _pOtherTransforms.Add(goUICamera.transform.GetChild(i));
            _vOtherOrignPos.Add(goUICamera.transform.GetChild(i).position);
        }
        GyroController[] pInstances = FindObjectsOfType(typeof(GyroController)) as GyroController[];
        if (pInstances != null)
        {
            for (int i = 0; i < pInstances.Length; ++i )
            {
                if (pInstances[i] != this)
                {
                    // With several other instances, the last one found wins.
                    xShift = pInstances[i].xShift;
                    yShift = pInstances[i].yShift;
                }
            }
        }

        if (bIsFloatingThis)
        {
            transform.position = thisOriginPos - new Vector3(xShift, yShift, 0f);
        }
        else
        {
            for (int i = 0; i < _pOtherTransforms.Count; ++i)
            {
                _pOtherTransforms[i].position = _vOtherOrignPos[i] - new Vector3(xShift, yShift, 0f);
            }
            // In this mode the children move and this object is held at its origin.
            transform.position = thisOriginPos;
        }
    }
    void LateUpdate()
    {
        if (Input.gyro.enabled)
        {
            if (bXY)
            {
                // The shift is gravity × 0.01 × fScaleFactor: gravity.x of 0.5 at the default
                // factor 20 gives 0.1. The +0.4 moves y's rest point, so a gravity.y of −0.4
                // yields 0.
                xShift = Input.gyro.gravity.x * 0.01f * fScaleFactor;
                yShift = (Input.gyro.gravity.y + 0.4f) * 0.01f * fScaleFactor;
            }
            else
            {
                // With bXY false the two gravity axes swap roles, so the +0.4 rest offset goes to
                // x.
                yShift = Input.gyro.gravity.x * 0.01f * fScaleFactor;
                xShift = (Input.gyro.gravity.y + 0.4f) * 0.01f * fScaleFactor;
            }
        }
        if (bIsFloatingThis)
        {
            transform.position = thisOriginPos - new Vector3(xShift, yShift, 0f);
        }
        else
        {
            for (int i = 0; i < _pOtherTransforms.Count; ++i)
            {
                _pOtherTransforms[i].position = _vOtherOrignPos[i] - new Vector3(xShift, yShift, 0f);
            }
            transform.position = thisOriginPos;
        }
    }
}
