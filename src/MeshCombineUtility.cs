using UnityEngine;

/// <summary>
/// Bakes several meshes, each placed by its own matrix, into one mesh in the matrices' space.
/// </summary>
public class MeshCombineUtility
{
	public struct MeshInstance
	{
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
	}

	/// <summary>
	/// Normals and uvs are kept only when every mesh has them. generateStrips asks for a GPU strip
	/// order of the same triangles, which nothing here draws, so it leaves the result unchanged.
	/// </summary>
	public static Mesh Combine(MeshInstance[] combines, bool generateStrips)
	{
		int vertexCount = 0;
		int triangleCount = 0;
		bool hasNormals = true;
		bool hasUV = true;
		foreach (MeshInstance combine in combines)
		{
			if (combine.mesh != null)
			{
				int count = combine.mesh.vertices.Length;
				vertexCount += count;
				triangleCount += combine.mesh.GetTriangles(combine.subMeshIndex).Length;
				hasNormals &= combine.mesh.normals.Length == count;
				hasUV &= combine.mesh.uv.Length == count;
			}
		}

		Vector3[] vertices = new Vector3[vertexCount];
		Vector3[] normals = new Vector3[hasNormals ? vertexCount : 0];
		Vector2[] uv = new Vector2[hasUV ? vertexCount : 0];
		int[] triangles = new int[triangleCount];
		int vertexOffset = 0;
		int triangleOffset = 0;
		foreach (MeshInstance combine in combines)
		{
			if (combine.mesh == null)
			{
				continue;
			}
			Matrix4x4 m = combine.transform;
			Vector3[] meshVertices = combine.mesh.vertices;
			for (int i = 0; i < meshVertices.Length; i++)
			{
				vertices[vertexOffset + i] = m.MultiplyPoint3x4(meshVertices[i]);
			}

			// Normals go through the inverse transpose of the matrix's linear part, so they stay
			// perpendicular under non-uniform scale. Its columns are the cross products of the
			// transformed axes divided by the determinant.
			Vector3 x = m.MultiplyVector(Vector3.right);
			Vector3 y = m.MultiplyVector(Vector3.up);
			Vector3 z = m.MultiplyVector(Vector3.forward);
			Vector3 yz = Vector3.Cross(y, z);
			Vector3 zx = Vector3.Cross(z, x);
			Vector3 xy = Vector3.Cross(x, y);
			float determinant = Vector3.Dot(x, yz);
			if (hasNormals)
			{
				Vector3[] meshNormals = combine.mesh.normals;
				float sign = determinant < 0f ? -1f : 1f;
				for (int i = 0; i < meshNormals.Length; i++)
				{
					Vector3 n = meshNormals[i];
					normals[vertexOffset + i] = ((yz * n.x + zx * n.y + xy * n.z) * sign).normalized;
				}
			}
			if (hasUV)
			{
				combine.mesh.uv.CopyTo(uv, vertexOffset);
			}

			// A mirroring matrix turns the faces inside out, so their winding is reversed to keep
			// them facing out.
			int[] meshTriangles = combine.mesh.GetTriangles(combine.subMeshIndex);
			for (int i = 0; i < meshTriangles.Length; i += 3)
			{
				triangles[triangleOffset + i] = meshTriangles[i] + vertexOffset;
				triangles[triangleOffset + i + 1] = meshTriangles[determinant < 0f ? i + 2 : i + 1] + vertexOffset;
				triangles[triangleOffset + i + 2] = meshTriangles[determinant < 0f ? i + 1 : i + 2] + vertexOffset;
			}
			vertexOffset += meshVertices.Length;
			triangleOffset += meshTriangles.Length;
		}

		Mesh result = new Mesh();
		result.name = "Combined Mesh";
		result.vertices = vertices;
		result.normals = normals;
		result.uv = uv;
		result.triangles = triangles;
		return result;
	}
}
