// Small working replacement for the NGUI library: NGUITools helpers.
using UnityEngine;

public static class NGUITools
{
	// A copy of the prefab under the parent, at its origin, on the parent's layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
		return go;
	}

	public static void SetActive(GameObject go, bool state) { go.SetActive(state); }

	// The component on the object itself or on its nearest parent that has one.
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T c = t.GetComponent<T>();
			if (c != null) return c;
		}
		return null;
	}

	// The first active, enabled scene camera whose culling mask draws the layer.
	public static Camera FindCameraForLayer(int layer)
	{
		foreach (GameObject root in Engine.Roots)
			foreach (Camera c in root.GetComponentsInChildren<Camera>())
				if (c.enabled && (c.cullingMask & (1 << layer)) != 0) return c;
		return null;
	}
}
