/*
 * Plays one of two sounds the first time this body part touches the collider named "Plane
 * collision", picking by rigidbody mass above 3.5, then removes itself.
 */
using UnityEngine;

public class RagdollSound : MonoBehaviour
{

	void OnCollisionEnter( Collision collision )
	{
		for ( int i = 0; i < collision.contacts.Length; ++i)
		{
			if( collision.contacts[i].otherCollider.name == "Plane collision" )
			{
				
				if( rigidbody && rigidbody.mass > 3.5f )
				{
					GameSoundManager.Instance.PlaySE( "doge_03_nd", 0 );
				}
				else
				{
					GameSoundManager.Instance.PlaySE( "doge_01_nd", 0 );
				}

				Destroy(this);
                break;
			}
		}
	}

	void OnDisable()
	{
		Destroy(this);
	}
}
