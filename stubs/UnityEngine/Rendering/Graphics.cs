// Stands in for the engine's Graphics and GL: draw calls that draw nothing.
namespace UnityEngine
{
	public sealed class Graphics
	{
		/// <summary>
		/// dest keeps its pixels here; the engine copies source into it.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
		public static void DrawTexture(Rect screenRect, Texture texture, Material mat = null) { }
	}

	public sealed class GL
	{
		public const int LINES = 1;

		public static void Begin(int mode) { }
		public static void End() { }
		public static void Color(Color c) { }
		public static void Vertex3(float x, float y, float z) { }
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadOrtho() { }
	}
}
