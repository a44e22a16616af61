// Stands in for the engine's MeshFilter: holds the mesh a renderer would draw.
using System;

namespace UnityEngine
{
	public sealed class MeshFilter : Component
	{
		Mesh shared;
		[NonSerialized] bool instanced;

		public Mesh sharedMesh
		{
			get { return shared; }
			set { shared = value; instanced = false; }
		}

		/// <summary>This filter's own copy of the shared mesh, made on first use.</summary>
		public Mesh mesh
		{
			get
			{
				if (!instanced)
				{
					Mesh copy = new Mesh();
					if (shared != null)
					{
						copy.name = shared.name + " Instance";
						copy.CombineMeshes(new[] { new CombineInstance { mesh = shared } }, true, false);
					}
					shared = copy;
					instanced = true;
				}
				return shared;
			}
			set { shared = value; instanced = true; }
		}
	}
}
