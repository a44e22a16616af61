/*
 * Sets "_Color" on every shared material that uses the "Custom/RimLightAlpha" shader, across all
 * skinned mesh renderers under obj. Because shared materials are changed, every object using them
 * is affected.
 */
using UnityEngine;

public class RimLightSetting {
	
	/// <summary>
	/// Changes the color.
	/// </summary>
	/// <param name="obj">Object.</param>
	/// <param name="rimColor">Rim color.</param>
	public static void ChangeColor(GameObject obj, Color rimColor){
		SkinnedMeshRenderer[] body = obj.GetComponentsInChildren<SkinnedMeshRenderer>();
		for(int i = 0; i < body.Length; i++)
			for(int j = 0;j < body[i].sharedMaterials.Length; j++)
				if(body[i].sharedMaterials[j].shader.name == "Custom/RimLightAlpha"){
					body[i].sharedMaterials[j].SetColor("_Color",rimColor);
				}
	}
}
