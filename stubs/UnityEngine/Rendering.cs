// Stand-in for the Unity engine: renderers, meshes and materials are blank holders (nothing is drawn).
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Transform[] bones;
		public Transform rootBone;
		public Mesh sharedMesh;
	}

	public class MeshFilter : Component
	{
		public Mesh mesh = new Mesh();
	}

	public class Mesh : Object
	{
		public Vector3[] vertices;
		public Color[] colors;
		public Vector2[] uv;
		public int[] triangles;

		public int subMeshCount
		{
			get { return 1; }
		}

		public void Clear()
		{
			vertices = null;
			colors = null;
			uv = null;
			triangles = null;
		}
	}

	public class Material : Object
	{
		/// <summary>
		/// This stub ignores the color; Unity sets that property on the material.
		/// </summary>
		public void SetColor(string propertyName, Color color)
		{
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh;
		public int subMeshIndex;
	}
}
