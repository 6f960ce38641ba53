// Small working replacement for the NGUI library: rects, widgets, labels, sprites and panels.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int width = 100, height = 100, depth;

	public override float alpha { get { return color.a; } set { color.a = value; } }
}

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline }

	public string text = "";
	public Effect effectStyle;
	public Color effectColor = Color.black;
}

public class UISprite : UIWidget
{
	public string spriteName;
}

// The clip region (centre x, y and size z, w) is fixed in the panel's space; clipOffset follows the scrolled content.
public class UIPanel : UIRect
{
	public Vector4 baseClipRegion;
	public Vector2 clipOffset;
	float mAlpha = 1f;

	public override float alpha { get { return mAlpha; } set { mAlpha = value; } }

	// Bottom-left, top-left, top-right, bottom-right.
	public Vector3[] worldCorners
	{
		get
		{
			float x = baseClipRegion.x + clipOffset.x, y = baseClipRegion.y + clipOffset.y, w = baseClipRegion.z * 0.5f, h = baseClipRegion.w * 0.5f;
			Transform t = transform;
			return new Vector3[] { t.TransformPoint(new Vector3(x - w, y - h)), t.TransformPoint(new Vector3(x - w, y + h)),
				t.TransformPoint(new Vector3(x + w, y + h)), t.TransformPoint(new Vector3(x + w, y - h)) };
		}
	}
}
