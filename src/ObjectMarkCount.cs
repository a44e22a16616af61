/*
 * Holds a single public integer count on a GameObject.
 */
using UnityEngine;

public class ObjectMarkCount : MonoBehaviour
{
    public int objectCount;
};
