/*
 * Attaches an object to a named bone inside Target's hierarchy and applies an offset and rotation.
 * Attach runs from Start and can also be called directly once Target is set. It does nothing while
 * Target is null or the object already has a parent, so a repeat call has no effect unless
 * DetachAfterCreate cleared the parent.
 */
using UnityEngine;


public class AttachBonePosition : MonoBehaviour
{
	public GameObject Target;
	public string BoneName;
	public Vector3 Offset;
	public Quaternion Rotation;
	public bool WorldSpace = true;
	public bool LocalSpace = false;
	public bool DetachAfterCreate;

	private Transform Bone;

    void Start()
    {
        Attach();
    }
	
	// Make sure the references are cleaned.
	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}

	public void Attach()
	{
		if (Target == null ||
			transform.parent)
		{
			return;
		}

		Bone = _FindBone();
		
		if (Bone)
		{
            // Objects with a ProjectileComponent are not parented. Their local position is set to
            // the bone's world position plus Offset, which matches a world position only while
            // they have no parent.
            if ((GetComponent<ProjectileComponent>() == null))
            {
                transform.parent = Bone;
            }

			if (LocalSpace)
			{
				transform.localPosition = Offset;
				transform.localRotation = Rotation;
			}
			else if (WorldSpace)
			{
				transform.localPosition = Offset;
				transform.rotation = Rotation;

				transform.forward = Target.transform.forward;
			}

            if (GetComponent<ProjectileComponent>() != null)
            {
                transform.localPosition = Bone.position + Offset;
            }

            if (DetachAfterCreate)
			{
				transform.parent = null;
			}
		}
	}

    public void ResetRotation()
    {
        transform.rotation = Rotation;
    }

    Transform _FindBone()
    {
        Transform[] renders = Target.GetComponentsInChildren<Transform>();

        foreach (Transform s in renders)
        {
            if (s.name == BoneName)
            {
                return s;
            }
        }
        return null;
    }
}
