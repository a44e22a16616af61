// Stand-in for the engine's RectOffset: the left, right, top and bottom edges of a GUI padding or margin.
namespace UnityEngine
{
	public class RectOffset
	{
		public int left;
		public int right;
		public int top;
		public int bottom;

		public RectOffset() { }

		public RectOffset(int left, int right, int top, int bottom)
		{
			this.left = left;
			this.right = right;
			this.top = top;
			this.bottom = bottom;
		}

		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }

		// Grows rect by these edges.
		public Rect Add(Rect rect)
		{
			return new Rect(rect.x - left, rect.y - top, rect.width + left + right, rect.height + top + bottom);
		}

		// Shrinks rect by these edges.
		public Rect Remove(Rect rect)
		{
			return new Rect(rect.x + left, rect.y + top, rect.width - left - right, rect.height - top - bottom);
		}

		public override string ToString()
		{
			return "RectOffset (l:" + left + " r:" + right + " t:" + top + " b:" + bottom + ")";
		}
	}
}
