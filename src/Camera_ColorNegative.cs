/*
 * Post-processes this camera's image through a material built from the Custom/ColorNegative
 * shader.
 */
using UnityEngine;

public class Camera_ColorNegative : MonoBehaviour
{
	private Shader colorNegShader;
	private Material colorNegMat;

	void Awake ()
	{
		colorNegShader = Shader.Find ("Custom/ColorNegative");
		colorNegMat = new Material (colorNegShader);
	}

	void Start ()
	{
		

	}

	// Update is called once per frame
	void Update ()
	{
	
	}

	void OnRenderImage (RenderTexture src, RenderTexture dst)
	{
		
		colorNegMat.mainTexture = src;
		
		// Copies the rendered frame into dst through the material.
		Graphics.Blit (src, dst, colorNegMat);
	}
}
