// Stands in for the engine's Renderer, MeshRenderer, SkinnedMeshRenderer, TrailRenderer and SkinQuality: nothing is drawn, settings are kept.
using System;

namespace UnityEngine
{
	public enum SkinQuality
	{
		Auto = 0,
		Bone1 = 1,
		Bone2 = 2,
		Bone4 = 4,
	}

	public class Renderer : Component
	{
		Material[] shared = new Material[0];
		[NonSerialized] bool instanced;

		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
		public bool useLightProbes { get; set; }
		public int lightmapIndex { get; set; } = -1;
		/// <summary>
		/// Unity's isVisible means some camera sees the renderer; this stub only checks that it is
		/// enabled and active.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		/// <summary>
		/// Unity gives the world box around the drawn geometry; this stub gives a zero-size box at
		/// the transform's position.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set
			{
				if (shared.Length == 0)
				{
					shared = new Material[1];
				}
				shared[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])shared.Clone(); }
			set { shared = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		/// <summary>This renderer's own copies of the shared materials, made on first use.</summary>
		public Material material
		{
			get { Instance(); return sharedMaterial; }
			set { sharedMaterial = value; instanced = true; }
		}

		public Material[] materials
		{
			get { Instance(); return sharedMaterials; }
			set { sharedMaterials = value; instanced = true; }
		}

		void Instance()
		{
			if (instanced)
			{
				return;
			}
			instanced = true;
			for (int i = 0; i < shared.Length; i++)
			{
				if (shared[i] != null)
				{
					shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
				}
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
		public Transform rootBone { get; set; }
		public SkinQuality quality { get; set; }

		public void BakeMesh(Mesh mesh)
		{
			// Unity bakes the mesh in its current bone pose; this stub copies the unskinned shared
			// mesh unchanged.
			mesh.Clear();
			if (sharedMesh != null)
			{
				mesh.vertices = sharedMesh.vertices;
				mesh.normals = sharedMesh.normals;
				mesh.tangents = sharedMesh.tangents;
				mesh.uv = sharedMesh.uv;
				mesh.uv2 = sharedMesh.uv2;
				mesh.colors = sharedMesh.colors;
				mesh.triangles = sharedMesh.triangles;
			}
		}
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
	}
}
