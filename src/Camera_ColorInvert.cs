/*
 * Places a quad just in front of the camera, drawn with the Custom/InvertBoard shader, and shows
 * it only while this component is enabled.
 */
using UnityEngine;

public class Camera_ColorInvert : MonoBehaviour {
	
	private GameObject m_Plane;
	private Camera m_MainCamera;

	void Awake () {
		CreatePlane();
	}

	void OnEnable(){
		if(m_Plane != null){
			m_Plane.SetActive(true);
		}
	}
	
	void OnDisable(){
		if(m_Plane != null){
			m_Plane.SetActive (false);
		}
	}

	void CreatePlane(){
		m_MainCamera = GetComponentInChildren<Camera>();
		m_Plane = new GameObject("InvertPlane");
		m_Plane.transform.parent = transform;
		
		// Slightly beyond the near clip plane so the quad is not clipped by it.
		m_Plane.transform.localPosition = new Vector3(0, 0, m_MainCamera.nearClipPlane*1.0001f);
		m_Plane.transform.localEulerAngles = Vector3.zero;

		// Starts hidden; OnEnable, which runs after Awake, shows it when the component is enabled.
		m_Plane.SetActive(false);

		MeshFilter mf = m_Plane.AddComponent<MeshFilter>();
		
		MeshRenderer mr = m_Plane.AddComponent<MeshRenderer>();
		Mesh mesh = new Mesh();
		mf.mesh = mesh;
		Vector3[] vertices = new Vector3[4];
		vertices[0] = new Vector3(-1, 1, 0);
		vertices[1] = new Vector3(1, 1, 0);
		vertices[2] = new Vector3(1, -1, 0);
		vertices[3] = new Vector3(-1, -1, 0);
		// Two triangles over the four corners form a 2 by 2 quad.
		int[] tri = new int[6] {0,1,2,0,2,3};
		
		mesh.vertices = vertices;
		mesh.triangles = tri;
		
		mr.material.shader = Shader.Find("Custom/InvertBoard");
		mr.receiveShadows = false;
		mr.castShadows = false;
	}
}
