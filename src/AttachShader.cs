/*
 * Points every material on this object's mesh and skinned mesh renderers at the shader that
 * `Shader.Find` returns for that material's own shader name, then removes the component so this
 * runs once at Start.
 */
using UnityEngine;

public class AttachShader : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		MeshRenderer [] mrs = transform.GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer mr in mrs)
		{
			foreach(Material mat in mr.materials)
			{
				// The shader is looked up by the material's current shader name; when the lookup
				// returns null the material keeps the shader it already has.
				Shader shader = Shader.Find(mat.shader.name);
				if(shader!=null)
				{
					mat.shader = shader;
				}
			}
		}
		
		SkinnedMeshRenderer [] smrs = transform.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach(SkinnedMeshRenderer smr in smrs)
		{
			foreach(Material mat in smr.materials)
			{
				Shader shader = Shader.Find(mat.shader.name);
				if(shader!=null)
				{
					mat.shader = shader;
				}
			}			
		}
		Destroy(this);
	}
}
