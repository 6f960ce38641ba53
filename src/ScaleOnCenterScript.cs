/*
 * Enlarges whichever active child sits nearest the centre of the parent scroll view's panel by
 * delta_scale, shrinks the previous one back, and shows the chosen child's sprite name in
 * nation_label. Update runs every frame but rescales only when the nearest child changes.
 */
using UnityEngine;

// https://forum.unity3d.com/threads/using-ngui-on-android-4-3.218521/
public class ScaleOnCenterScript : MonoBehaviour
{
	public float delta_scale = 1.3f;
	private UIScrollView mScrollView;
	private GameObject mCenteredObject;

	public UILabel nation_label;

	private Transform current_closest;

	void Update() {
		Transform myTransform  = this.transform;
		if (myTransform.childCount == 0) return;

		if (mScrollView == null)
		{
			// The lookup is cached; with no scroll view in the parents, the component disables
			// itself.
			mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
			
			if (mScrollView == null)
			{
				Debug.LogWarning(GetType() + " requires " + typeof(UIScrollView) + " on a parent object in order to work", this);
				enabled = false;
				return;
			}
		}
		
		// Center the item closest to the panel's center
		if(mScrollView.panel == null)
			return;
		
		Vector3[] corners = mScrollView.panel.worldCorners;
		// Corners 0 and 2 are opposite corners, so their midpoint is the panel centre.
		Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;
		Vector3 pickingPoint = panelCenter;
		
		float closest_sqr_dist = float.MaxValue;
		Transform centeredTransform = null;
		int centeredTransformIndex = 0;
		for (int i = 0, imax = myTransform.childCount; i < imax; ++i)
		{
			Transform t = myTransform.GetChild(i);
			if (t.gameObject.activeInHierarchy == false)
				continue;

			float sqrDist = Vector3.SqrMagnitude(t.position - pickingPoint);
			
			if (sqrDist < closest_sqr_dist)
			{
				closest_sqr_dist = sqrDist;
				centeredTransform = t;
				centeredTransformIndex = i;
			}
		}

		if(current_closest != centeredTransform)
		{
			// stary threshold
			if(current_closest != null)
			{
				Vector3 old_scale = current_closest.localScale;
				// Dividing undoes the earlier multiply: a scale of 1 becomes 1.3 when centred and
				// 1 again when left.
				old_scale /= delta_scale;
				current_closest.localScale = old_scale;
			}

			Vector3 new_scale = centeredTransform.localScale;
			new_scale *= delta_scale;
			centeredTransform.localScale = new_scale;

			current_closest = centeredTransform;

			nation_label.text = centeredTransform.GetComponent<UISprite>().spriteName;
		}
	}
}
