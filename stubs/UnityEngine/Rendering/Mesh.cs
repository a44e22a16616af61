// Stands in for the engine's Mesh, BoneWeight and CombineInstance: vertex data kept in arrays, bounds and combining computed.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct BoneWeight
	{
		public int boneIndex0 { get; set; }
		public int boneIndex1 { get; set; }
		public int boneIndex2 { get; set; }
		public int boneIndex3 { get; set; }
		public float weight0 { get; set; }
		public float weight1 { get; set; }
		public float weight2 { get; set; }
		public float weight3 { get; set; }
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public int subMeshIndex { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	public sealed class Mesh : Object
	{
		Vector3[] positions = new Vector3[0];

		public Mesh()
		{
			name = string.Empty;
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])positions.Clone(); }
			set { positions = value == null ? new Vector3[0] : (Vector3[])value.Clone(); RecalculateBounds(); }
		}

		public int vertexCount { get { return positions.Length; } }
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector4[] tangents { get; set; } = new Vector4[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector2[] uv1 { get; set; } = new Vector2[0];
		public Vector2[] uv2 { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Color32[] colors32 { get; set; } = new Color32[0];
		public int[] triangles { get; set; } = new int[0];
		public BoneWeight[] boneWeights { get; set; } = new BoneWeight[0];
		public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];
		/// <summary>
		/// Always 1 here, whereas Unity reports the mesh's real submesh count.
		/// </summary>
		public int subMeshCount { get { return 1; } }
		public Bounds bounds { get; set; }

		public void Clear()
		{
			positions = new Vector3[0];
			normals = new Vector3[0];
			tangents = new Vector4[0];
			uv = uv1 = uv2 = new Vector2[0];
			colors = new Color[0];
			colors32 = new Color32[0];
			triangles = new int[0];
			boneWeights = new BoneWeight[0];
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (positions.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(positions[0], Vector3.zero);
			foreach (Vector3 p in positions)
			{
				b.Encapsulate(p);
			}
			bounds = b;
		}

		public int[] GetTriangles(int submesh)
		{
			return submesh == 0 ? (int[])triangles.Clone() : new int[0];
		}

		/// <summary>Each vertex normal becomes the normalised sum of the normals of the triangles that use it.</summary>
		public void RecalculateNormals()
		{
			Vector3[] sums = new Vector3[positions.Length];
			int[] t = triangles;
			for (int i = 0; i + 2 < t.Length; i += 3)
			{
				Vector3 n = Vector3.Cross(positions[t[i + 1]] - positions[t[i]], positions[t[i + 2]] - positions[t[i]]);
				sums[t[i]] += n;
				sums[t[i + 1]] += n;
				sums[t[i + 2]] += n;
			}
			for (int i = 0; i < sums.Length; i++)
			{
				sums[i] = sums[i].normalized;
			}
			normals = sums;
		}

		/// <summary>
		/// Unity reorders the mesh data for rendering here; this stub leaves the mesh unchanged.
		/// </summary>
		public void Optimize() { }

		/// <summary>Appends every instance's vertices (moved by its matrix), channels and triangles into this mesh.</summary>
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			List<Vector3> v = new List<Vector3>(), n = new List<Vector3>();
			List<Vector2> t0 = new List<Vector2>(), t2 = new List<Vector2>();
			List<BoneWeight> w = new List<BoneWeight>();
			List<int> tris = new List<int>();
			foreach (CombineInstance c in combine)
			{
				if (c.mesh == null)
				{
					continue;
				}
				int offset = v.Count;
				foreach (Vector3 p in c.mesh.positions)
				{
					v.Add(useMatrices ? c.transform.MultiplyPoint3x4(p) : p);
				}
				foreach (Vector3 d in c.mesh.normals)
				{
					n.Add(useMatrices ? c.transform.MultiplyVector(d).normalized : d);
				}
				t0.AddRange(c.mesh.uv);
				t2.AddRange(c.mesh.uv2);
				w.AddRange(c.mesh.boneWeights);
				foreach (int i in c.mesh.triangles)
				{
					tris.Add(i + offset);
				}
			}
			Clear();
			vertices = v.ToArray();
			normals = n.ToArray();
			uv = t0.ToArray();
			uv2 = t2.ToArray();
			boneWeights = w.ToArray();
			triangles = tris.ToArray();
		}
	}
}
