/*
 * Draws a glowing link between the player's hips and the partner's hips while the two stand close
 * and a skill can be used. Init finds both hip bones, adds the mesh components and loads the link
 * material. LateUpdate checks the distance every 0.1 s to show or hide the child effects and the
 * link renderer. UpdateLink then rebuilds the link mesh each frame while it is visible. If either
 * character is missing, the component disables itself.
 */
using UnityEngine;
using Game;

[AddComponentMenu("Battle/PartnerBuff")]
public class PartnerBuffController : MonoBehaviour {

	private TELRIRELMainController	_pMainController;
	private float				_fTime;
	
	private Transform		_pMainPC;
	private Transform		_pFriendPC;
	private MeshFilter 		_MeshFilter;
	private MeshRenderer 	_MeshRenderer;

	public void Init(TELRIRELMainController main_ctrl)
	{
		_pMainController	= main_ctrl;
		// Starting above 0.1 makes the first LateUpdate run the distance check at once instead of
		// waiting a full interval.
		_fTime				= 0.4f;
		// HideSFX can run before _MeshRenderer is assigned, which is why HideLink and ShowLink
		// check it for null.
		HideSFX();
		
		// Hips of this object's own root character. The partner's hips are found only when a
		// FriendPC exists, so _pFriendPC can be null.
		_pMainPC    = transform.root.FindChild("Reference/Hips");
		_pFriendPC  = _pMainController.FriendPC ? _pMainController.FriendPC.transform.FindChild("Reference/Hips") : null;

		_MeshFilter = gameObject.AddComponent<MeshFilter>();
		_MeshRenderer = GetComponent<MeshRenderer>();

		if (!_MeshRenderer)
			_MeshRenderer = gameObject.AddComponent<MeshRenderer>();

		Material _pMat = Resources.Load("Materials/LinkSFX") as Material;
		_MeshRenderer.material = _pMat;

		// Without a partner the mesh is still set up, but LateUpdate never runs, so the link stays
		// hidden.
		if( !_pMainController.FriendPC )
		{
			enabled = false;
			return;
		}
	}
	
	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}	
	void OnEnable()
	{
		// Reset so that the check runs on the first frame after re-enabling, and nothing shows
		// until it passes.
		_fTime = 0.4f;
		HideSFX();
	}
	
	void OnDisable()
	{
		HideSFX();
	}

	// Update is called once per frame
	void LateUpdate () 
	{
		if( !_pMainController.FriendPC || !_pMainController.MainPC )
		{
			enabled = false;
			return;
		}

		_fTime += Time.deltaTime;
		
		if( _fTime > 0.1f )
		{
			_fTime = 0.0f;
			// 判斷距離
			float fDistance = (_pMainController.MainPC.transform.position - _pMainController.FriendPC.transform.position).sqrMagnitude;
			// 是否出現
			if( fDistance < 0.3f && _pMainController.CanUseSkill() )
			{
				ShowSFX();
			}
			else
			{
				HideSFX();
			}
		}
		
		// This runs every frame so that the link follows the characters between the 0.1 s checks.
		// It returns early when the renderer is hidden.
		UpdateLink();
	}
	
	private void ShowSFX()
	{
		for( int i = 0 ; i != transform.childCount ; ++i )
		{
			transform.GetChild(i).gameObject.SetActive(true);
		}
		ShowLink();
	}
	
	private void HideSFX()
	{
		for( int i = 0 ; i != transform.childCount ; ++i )
		{
			transform.GetChild(i).gameObject.SetActive(false);
		}
		HideLink();
	}
	
	void ShowLink()
	{
		if(_MeshRenderer)
			_MeshRenderer.enabled = true;
	}
	void HideLink()
	{
		if(_MeshRenderer)
			_MeshRenderer.enabled = false;
	}
	
	void UpdateLink()
	{
		if(_pMainPC == null || _pFriendPC == null) 
			return;
		if(!_MeshRenderer.enabled) 
			return;
		
		// The link mesh is rebuilt each frame the link is visible.
		var mesh = _MeshFilter.sharedMesh;
		if (mesh == null)
		{
			mesh = new Mesh();
			_MeshFilter.mesh = mesh;
		}
		// Clearing first drops the old vertices and triangles before the new arrays are assigned.
		mesh.Clear();
		
		// There are two crossed quads, each 0.4 wide, from one hip to the other: vertices 0 to 3
		// are offset vertically and 4 to 7 horizontally. The points are converted into this
		// object's local space because the mesh is drawn relative to its transform.
		var vertices = new Vector3[8];
		vertices[0] = transform.InverseTransformPoint(_pMainPC.position + Vector3.up * 0.2f);
		vertices[1] = transform.InverseTransformPoint(_pMainPC.position - Vector3.up * 0.2f);
		vertices[2] = transform.InverseTransformPoint(_pFriendPC.position - Vector3.up * 0.2f);
		vertices[3] = transform.InverseTransformPoint(_pFriendPC.position + Vector3.up * 0.2f);
		
		vertices[4] = transform.InverseTransformPoint(_pMainPC.position + Vector3.right * 0.2f);
		vertices[5] = transform.InverseTransformPoint(_pMainPC.position - Vector3.right * 0.2f);
		vertices[6] = transform.InverseTransformPoint(_pFriendPC.position - Vector3.right * 0.2f);
		vertices[7] = transform.InverseTransformPoint(_pFriendPC.position + Vector3.right * 0.2f);
		
		// U runs from 0 at the player to 1 at the partner, and V runs across the width of the
		// ribbon.
		var UVs = new Vector2[8];
		UVs[0] = new Vector2(0.0f, 0.0f);
		UVs[1] = new Vector2(0.0f, 1.0f);
		UVs[2] = new Vector2(1.0f, 1.0f);
		UVs[3] = new Vector2(1.0f, 0.0f);
		
		UVs[4] = new Vector2(0.0f, 0.0f);
		UVs[5] = new Vector2(0.0f, 1.0f);
		UVs[6] = new Vector2(1.0f, 1.0f);
		UVs[7] = new Vector2(1.0f, 0.0f);
		
		// Two triangles per quad: (0,1,2) and (0,2,3) for the vertical strip, and (4,5,6) and
		// (4,6,7) for the horizontal one.
		var triangles = new int[] {0, 1, 2, 0, 2, 3, 4, 5, 6, 4, 6, 7};
		
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.uv = UVs;				
		
		mesh.RecalculateNormals();
	}
}
