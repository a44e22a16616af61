/*
 * Keeps a clicked button from reacting again for 0.3 seconds. Each click starts a coroutine that
 * switches off the object's BoxCollider, UIButtonKeyBinding, UIButtonMessage and
 * UIButtonMessageEx, waits, then switches on whichever of them exist. The pendingEnable flag marks
 * a wait in progress. Deactivating a GameObject stops its coroutines, so OnEnable uses the flag to
 * restart the cycle and the button is not left dead. Switching the components back on is skipped
 * while CourseManager reports training enabled.
 */
using System.Collections;
using UnityEngine;

public class DoubleClickPreventer : MonoBehaviour
{
    private bool pendingEnable;

    private IEnumerator BtnDelayEnable(GameObject btn)
    {
        // Set before the wait so that an interruption during it can be detected by OnEnable.
        this.pendingEnable = true;
        if (btn.activeSelf && btn != null)
        {
            if (btn.GetComponent<BoxCollider>() != null)
            {
                btn.GetComponent<BoxCollider>().enabled = false;
            }

            if (btn.GetComponent<UIButtonKeyBinding>() != null)
            {
                btn.GetComponent<UIButtonKeyBinding>().enabled = false;
            }

            if (btn.GetComponent<UIButtonMessage>() != null)
            {
                btn.GetComponent<UIButtonMessage>().enabled = false;
            }

            if (btn.GetComponent<UIButtonMessageEx>() != null)
            {
                btn.GetComponent<UIButtonMessageEx>().enabled = false;
            }
        }

        // For example, a click at t = 1.0 s brings input back at about t = 1.3 s.
        yield return new WaitForSeconds(0.3f);
        this.pendingEnable = false;

        // While training is enabled the components stay off. pendingEnable is already false here,
        // so a later OnEnable will not restart the cycle.
        if (CourseManager.Instance == null || !CourseManager.Instance.TrainingEnable)
        {
            if (btn.activeSelf && btn != null)
            {
                if (btn.GetComponent<BoxCollider>() != null)
                {
                    btn.GetComponent<BoxCollider>().enabled = true;
                }

                if (btn.GetComponent<UIButtonKeyBinding>() != null)
                {
                    btn.GetComponent<UIButtonKeyBinding>().enabled = true;
                }

                if (btn.GetComponent<UIButtonMessage>() != null)
                {
                    btn.GetComponent<UIButtonMessage>().enabled = true;
                }

                if (btn.GetComponent<UIButtonMessageEx>() != null)
                {
                    btn.GetComponent<UIButtonMessageEx>().enabled = true;
                }
            }
        }
    }

    private void OnClick()
    {
        // StartCoroutine can only run on an active object, so clicks on an inactive object are
        // ignored.
        if (base.gameObject.activeInHierarchy)
        {
            this.StartCoroutine(this.BtnDelayEnable(base.gameObject));
        }
    }

    private void OnDestroy()
    {
        this.StopAllCoroutines();
    }

    private void OnEnable()
    {
        // Restarts the whole disable, wait and enable cycle, so the button gets a fresh 0.3 s
        // delay rather than the remainder of the old one.
        if (this.pendingEnable)
        {
            this.StartCoroutine(this.BtnDelayEnable(base.gameObject));
        }
    }

    private void Start()
    {
    }
}
