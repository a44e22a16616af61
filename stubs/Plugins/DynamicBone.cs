// Stands in for the Dynamic Bone asset: the spring-bone components the game switches on and off and removes (no physics is simulated).
using UnityEngine;

public class DynamicBone : MonoBehaviour
{
}

public class DynamicBoneCollider : MonoBehaviour
{
}
