/*
 * Darkens the screen around a tutorial target, leaving only the area of its collider open. Start
 * finds the collider on this object's grandparent, or on the first child of the grandparent that
 * has one. It then moves the mask panel to the scene root and switches the mask pieces to the
 * Default layer one frame later. Every frame UpdateMask sizes a centre piece to the collider's
 * footprint and places four large pieces around it in the panel's local space. Because the panel
 * is reparented away from this object, OnDestroy removes it and every piece explicitly.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialMask : MonoBehaviour
{
    public GameObject ring;
    public GameObject move_Center;
    public GameObject MaskPanel;

    public Transform Left;
    public Transform Right;
    public Transform Top;
    public Transform Bottom;
    public Transform Center;

    UITexture tLeft;
    UITexture tRight;
    UITexture tTop;
    UITexture tBottom;
    UITexture tCenter;

    Collider targetCollider;

    int counter = 0;

    void Start()
    {
        MaskPanel.transform.localScale = Vector3.one * 2;
        tLeft = Left.gameObject.GetComponent<UITexture>();
        tRight = Right.gameObject.GetComponent<UITexture>();
        tTop = Top.gameObject.GetComponent<UITexture>();
        tBottom = Bottom.gameObject.GetComponent<UITexture>();
        tCenter = Center.gameObject.GetComponent<UITexture>();

        // For these special-event ids of the current course step, the pieces are still laid out
        // but are not drawn.
        List<int> hideMask = new List<int>(){ 3, 7, 8, 9, 21, 22, 23 ,31};
        if (CourseManager.Instance != null && hideMask.Contains(CourseManager.Instance.stepData.m_specialEvent))
        {
            tLeft.enabled = false;
            tRight.enabled = false;
            tTop.enabled = false;
            tBottom.enabled = false;
            tCenter.enabled = false;
        }


        Vector3 size = Vector3.one;

        if (transform.parent != null && transform.parent.parent != null)
        {
            // Tries the grandparent's own collider first, then the first child of the grandparent
            // that has one; with neither, the mask destroys itself.
            targetCollider = transform.parent.parent.collider;
            if (targetCollider == null)
            {
                for (int i = 0; i < transform.parent.parent.childCount; i++)
                {
                    if (transform.parent.parent.GetChild(i).collider)
                    {
                        targetCollider = transform.parent.parent.GetChild(i).collider;
                        break;
                    }
                }
                if (targetCollider == null)
                {
                    Destroy(this.gameObject);
                    return;
                }
            }

                // Reparenting keeps world scale by changing local scale, so the panel's local
                // scale is set again right after the move.
                MaskPanel.transform.parent = transform.root;
                MaskPanel.transform.localScale = Vector2.one * 2;
                // Switching the panel off and on again runs its OnDisable and OnEnable callbacks
                // under the new parent.
                MaskPanel.SetActive(false);
                MaskPanel.SetActive(true);

                CDaemon.CallAfterOneFrame(() =>
                {
                    // Pieces destroyed during the one-frame wait test false and are skipped.
                    if (Left)
                        Left.gameObject.layer = LayerMask.NameToLayer("Default");
                    if (Right)
                        Right.gameObject.layer = LayerMask.NameToLayer("Default");
                    if (Top)
                        Top.gameObject.layer = LayerMask.NameToLayer("Default");
                    if (Bottom)
                        Bottom.gameObject.layer = LayerMask.NameToLayer("Default");
                    if (Center)
                        Center.gameObject.layer = LayerMask.NameToLayer("Default");
                });
            }
            else
            {
                Destroy(this.gameObject);
            }
    }

    void Update()
    {
       UpdateMask();
    }

    void UpdateMask()
    {
        if (targetCollider == null)
        {
            return;
        }
        Vector2 size = Vector2.one;
        Vector3 center = Vector3.one;

        // Matches the exact type only; any other collider keeps a size of 1×1 and a centre of (1,
        // 1, 1). Capsule and sphere use the radius for both axes.
        if (targetCollider.GetType() == typeof(BoxCollider))
        {
            size.x = targetCollider.GetComponent<BoxCollider>().size.x;
            size.y = targetCollider.GetComponent<BoxCollider>().size.y;
            center = targetCollider.GetComponent<BoxCollider>().center;
        }
        else if (targetCollider.GetType() == typeof(CapsuleCollider))
        {
            size.x = targetCollider.GetComponent<CapsuleCollider>().radius;
            size.y = targetCollider.GetComponent<CapsuleCollider>().radius;
            center = targetCollider.GetComponent<CapsuleCollider>().center;
        }
        else if (targetCollider.GetType() == typeof(SphereCollider))
        {
            size.x = targetCollider.GetComponent<SphereCollider>().radius;
            size.y = targetCollider.GetComponent<SphereCollider>().radius;
            center = targetCollider.GetComponent<SphereCollider>().center;
        }
        // Adds a 1.5 margin, applies world scale, then divides by the panel's scale to get panel
        // units. A 100×50 box at scale 1 under a panel of world scale 0.5 gives 150×75 in world
        // units and 300×150 in panel units. A zero panel scale skips the division.
        size *= 1.5f;

        size = Vector2.Scale(size, targetCollider.transform.lossyScale);

        if (MaskPanel.transform.lossyScale.x != 0)
            size.x /= MaskPanel.transform.lossyScale.x;
        if (MaskPanel.transform.lossyScale.y != 0)
            size.y /= MaskPanel.transform.lossyScale.y;


        // Moves the collider centre from collider space to world space, then to panel space, so
        // the opening follows the target when it moves.
        center = MaskPanel.transform.InverseTransformPoint(targetCollider.transform.TransformPoint(center));

        float width = size.x;
        float height = size.y;

        Vector3 mask = Vector3.one;
        // Side pieces are fixed at 3500×2000 panel units, while top and bottom fill the remaining
        // half-height: with a centre 150 tall, each is 2000 / 2 − 75 = 925.
        mask.x = 3500;
        mask.y = 2000;

        tCenter.width = (int)width;
        tCenter.height = (int)height;

        tLeft.width = (int)mask.x;
        tLeft.height = (int)mask.y;

        tRight.width = (int)mask.x;
        tRight.height = (int)mask.y;

        tTop.width = tCenter.width;
        tTop.height = (int)(mask.y / 2 - tCenter.height / 2f);

        tBottom.width = tCenter.width;
        tBottom.height = (int)(mask.y / 2 - tCenter.height / 2f);

        Center.localPosition = new Vector3(center.x, center.y, center.z);
  
        // Each surrounding piece is placed half the centre's width or height away from the centre
        // point.
        Left.localPosition = new Vector3(tCenter.width / 2f, 0, 0) + new Vector3(center.x, center.y, center.z);
        Left.localRotation = Quaternion.identity;

        Right.localPosition = new Vector3(-(tCenter.width / 2f), 0, 0) + new Vector3(center.x, center.y, center.z);
        Right.localRotation = Quaternion.identity;

        Top.localPosition = new Vector3(0, tCenter.height / 2f, 0) + new Vector3(center.x, center.y, center.z);
        Top.localRotation = Quaternion.identity;

        Bottom.localPosition = new Vector3(0, -(tCenter.height / 2f), 0) + new Vector3(center.x, center.y, center.z);
        Bottom.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// MaskPanel sits under the scene root after Start, so without this cleanup it would outlive
    /// this object.
    /// </summary>
    void OnDestroy()
    {
        if (Left)
        Destroy(Left.gameObject);
        if (Right)
        Destroy(Right.gameObject);
        if (Top)
        Destroy(Top.gameObject);
        if (Bottom)
        Destroy(Bottom.gameObject);
        if (Center)
        Destroy(Center.gameObject);
        if (MaskPanel)
        Destroy(MaskPanel.gameObject);
    }
  
}
