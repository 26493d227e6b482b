namespace IxlaRel.OpenGL.UI
{
	/// <summary>
	/// Vertex with position, texture coordinates and color.
	/// </summary>
	public struct FNVertex
	{
		/// <summary>
		/// Eight floats in a fixed order: position, texture coordinate, then color, so the layout
		/// is 32 bytes.
		/// </summary>
		public float x;
		public float y;
		public float s;
		public float t;
		public float r;
		public float g;
		public float b;
		public float a;
	}
}
