// Stand-in for UnityEngine.Mesh, CombineInstance and BoneWeight (engine stand-in, headless): keeps the mesh data; CombineMeshes really merges it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct BoneWeight
	{
		public float weight0 { get; set; }
		public float weight1 { get; set; }
		public float weight2 { get; set; }
		public float weight3 { get; set; }
		public int boneIndex0 { get; set; }
		public int boneIndex1 { get; set; }
		public int boneIndex2 { get; set; }
		public int boneIndex3 { get; set; }
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	public sealed class Mesh : Object
	{
		Vector3[] verticesValue = new Vector3[0];
		internal Bounds bounds;
		internal Object owner; // the filter whose own copy this is

		public Mesh() { }
		internal Mesh(Mesh source)
		{
			name = source.name + " Instance";
			verticesValue = (Vector3[])source.verticesValue.Clone();
			uv = (Vector2[])source.uv.Clone();
			triangles = (int[])source.triangles.Clone();
			boneWeights = (BoneWeight[])source.boneWeights.Clone();
			bindposes = (Matrix4x4[])source.bindposes.Clone();
			subMeshCount = source.subMeshCount;
			bounds = source.bounds;
		}

		public Vector3[] vertices { get { return (Vector3[])verticesValue.Clone(); } set { verticesValue = (Vector3[])value.Clone(); } }
		public int vertexCount { get { return verticesValue.Length; } }
		/// <summary>
		/// These four arrays are stored and returned as the same reference, where Unity copies on
		/// each get and set, and triangles skips Unity's index check against the vertex count.
		/// </summary>
		public Vector2[] uv { get; set; } = new Vector2[0];
		public int[] triangles { get; set; } = new int[0];
		public BoneWeight[] boneWeights { get; set; } = new BoneWeight[0];
		public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];
		public int subMeshCount { get; set; } = 1;

		public void RecalculateBounds()
		{
			if (verticesValue.Length == 0) { bounds = new Bounds(); return; }
			bounds = new Bounds(verticesValue[0], Vector3.zero);
			foreach (Vector3 v in verticesValue) bounds.Encapsulate(v);
		}

		// Appends each instance's vertices (moved by its matrix when useMatrices), uvs, bone weights and triangles
		// (renumbered); all in one submesh when mergeSubMeshes, else one submesh a mesh.
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			var verts = new List<Vector3>();
			var uvs = new List<Vector2>();
			var tris = new List<int>();
			var weights = new List<BoneWeight>();
			foreach (CombineInstance ci in combine)
			{
				if (ci.mesh == null) continue;
				int start = verts.Count;
				verts.AddRange(useMatrices ? ci.mesh.verticesValue.Select(v => ci.transform.MultiplyPoint3x4(v)) : ci.mesh.verticesValue);
				uvs.AddRange(ci.mesh.uv.Length == ci.mesh.verticesValue.Length ? ci.mesh.uv : new Vector2[ci.mesh.verticesValue.Length]);
				weights.AddRange(ci.mesh.boneWeights);
				tris.AddRange(ci.mesh.triangles.Select(t => t + start));
			}
			verticesValue = verts.ToArray();
			uv = uvs.ToArray();
			triangles = tris.ToArray();
			boneWeights = weights.ToArray();
			// The count alone changes: all triangles share one list, where Unity gives each mesh
			// its own submesh.
			subMeshCount = mergeSubMeshes ? 1 : System.Math.Max(1, combine.Count(c => c.mesh != null));
			RecalculateBounds();
		}
	}
}
