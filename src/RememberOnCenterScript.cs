/*
 * Enlarges whichever active child of this object lies nearest the center of the parent
 * UIScrollView's panel. It checks every frame and restores the previous child's scale whenever the
 * nearest child changes.
 */
using UnityEngine;

public class RememberOnCenterScript : MonoBehaviour{
	
	private UIScrollView mScrollView;
	private GameObject mCenteredObject;
	[HideInInspector] public Transform current_closest;
	public float delta_scale = 1.3f;
	
	void Update () {
		Transform mTrans = transform;
		if(mTrans.childCount == 0)
		{
			return;
		}

		if (mScrollView == null)
		{
			// The scroll view is looked up once and cached. If none is found, the component
			// disables itself.
			mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
			if (mScrollView == null)
			{
				Debug.LogWarning(GetType() + " requires " + typeof(UIScrollView) + " on a parent object in order to work", this);
				enabled = false;
				return;
			}
		}
		if (mScrollView.panel == null)
		{
			return; 
		}
		Vector3[] corners = mScrollView.panel.worldCorners;
		// Corners 0 and 2 are opposite corners, so their midpoint is the panel center in world
		// space.
		Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;
		Vector3 pickingPoint = panelCenter;
		float closest_sqr_dist = float.MaxValue;
		Transform closest = null;
		int closest_number = 0;
		
		for (int i = 0, imax = mTrans.childCount; i < imax; ++i)
		{
			Transform child = mTrans.GetChild(i);
			if (child.gameObject.activeInHierarchy == false) continue;
			
			float sqr_dist = Vector3.SqrMagnitude(child.position - pickingPoint);
			if (sqr_dist < closest_sqr_dist)
			{
				closest_sqr_dist = sqr_dist;
				closest = child;
				closest_number = i;
			}
		}
		
		if (current_closest != closest)
		{
			if(current_closest != null)
			{
				// Dividing undoes the earlier multiply: with delta_scale 1.3, a scale of 1 becomes
				// 1.3 while the child is centered and returns to 1 afterwards.
				Vector3 v1 = current_closest.localScale;
				v1 /= delta_scale;
				 
				current_closest.localScale = v1;	
			}
			// closest is null when every child is inactive; then nothing is enlarged.
			if(closest != null)
			{
				Vector3 v = closest.localScale;
				v *= delta_scale;
				 
				closest.localScale = v;	
			}
			current_closest = closest;
		}

	}
}
