// Plain stand-in for the Unity engine: rectangles and rays.
using System.Globalization;

namespace UnityEngine
{
	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

		// Setting the center moves the rect and keeps its size.
		public Vector2 center
		{
			get => new Vector2(x + width / 2f, y + height / 2f);
			set { x = value.x - width / 2f; y = value.y - height / 2f; }
		}
		// Max edges excluded, as in Unity.
		public bool Contains(Vector2 p) => p.x >= x && p.x < x + width && p.y >= y && p.y < y + height;
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
	}

	public struct Ray
	{
		public Vector3 origin;
		Vector3 dir;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
		// Always unit length.
		public Vector3 direction => dir;
		public override string ToString() => $"Origin: {origin}, Dir: {dir}";
	}

}
