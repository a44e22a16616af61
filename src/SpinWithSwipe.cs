/*
 * Turns an object about its local Y axis with horizontal drags and keeps it spinning with fading
 * speed after release. OnDrag rotates directly and records velocity. OnPress caps that velocity on
 * release and starts the Spin coroutine, and a new press stops it. The UIButtonMessageEx on the
 * same object is disabled while dragging so a drag does not act as a click.
 */
using System.Collections;
using UnityEngine;

public class SpinWithSwipe : MonoBehaviour
{
    private Vector2 velocity = Vector2.zero;
    public float speed = 1f;
    public float maxSwipeSpeed = 2f;
    public float damping = 0.1f;
    public Transform target;
    private Transform mTrans;
    private UIButtonMessageEx meg;

    private void OnDrag(Vector2 delta)
    {
        UICamera.currentTouch.clickNotification = UICamera.ClickNotification.None;
        // Pixels per second of the latest drag step; only its x part affects rotation.
        this.velocity = delta / Time.deltaTime;
        this.Rotate(delta);
        if (this.meg != null)
        {
            this.meg.enabled = false;
        }
    }

    private void OnPress(bool isPressed)
    {
        if (!isPressed)
        {
            // With maxSwipeSpeed 2 the cap is 2000: a release at 3000 is scaled to 2000 in the
            // same direction.
            if (this.velocity.magnitude > (this.maxSwipeSpeed * 1000f))
            {
                this.velocity = (this.velocity.normalized * this.maxSwipeSpeed) * 1000f;
            }

            // Started by name so StopCoroutine("Spin") on the next press can halt it.
            this.StartCoroutine("Spin");
            if (this.meg != null)
            {
                this.meg.enabled = true;
            }
        }
        else
        {
            this.StopCoroutine("Spin");
        }
    }

    private void Rotate(Vector2 delta)
    {
        if (this.target != null)
        {
            // Degrees = -0.5 × delta.x × speed, so a 10-pixel drag right at speed 1 turns -5°.
            this.target.localRotation = Quaternion.Euler(0f, -0.5f * delta.x * this.speed, 0f) * this.target.localRotation;
        }
        else
        {
            this.mTrans.localRotation = Quaternion.Euler(0f, -0.5f * delta.x * this.speed, 0f) * this.mTrans.localRotation;
        }
    }

    private IEnumerator Spin()
    {
        while (this.velocity.magnitude >= 0.01f)
        {
            this.Rotate(this.velocity * Time.deltaTime);
            // With damping 0.1 each frame keeps 90% of the velocity, so the decay depends on frame
            // count, not time.
            this.velocity = Vector2.Lerp(this.velocity, Vector2.zero, this.damping);
            yield return null;
        }
    }

    private void Start()
    {
        this.meg = base.gameObject.GetComponent<UIButtonMessageEx>();
        this.mTrans = base.transform;
    }
}
