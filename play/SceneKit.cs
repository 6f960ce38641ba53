// The scene builders' shared kit: roots held inactive while building, prefabs kept per builder, plain objects and assets.
using System.Collections.Generic;
using UnityEngine;

namespace Play
{
	static class SceneKit
	{
		static readonly List<GameObject> roots = new List<GameObject>();
		static readonly Dictionary<string, List<GameObject>> prefabs = new Dictionary<string, List<GameObject>>();
		static List<GameObject> owned;

		// Starts a build: the builder's previous prefabs go. Kept per builder, as a track reads the menu's track entries.
		public static void Begin(string builder)
		{
			roots.Clear();
			if (!prefabs.TryGetValue(builder, out owned)) prefabs[builder] = owned = new List<GameObject>();
			foreach (var p in owned) Object.Destroy(p);
			owned.Clear();
		}
		// Ends a build: the roots go active in creation order, so Awake/OnEnable run once every field is set (as on a scene load).
		public static void End() { foreach (var r in roots) r.SetActive(true); }

		public static GameObject Root(string name) { var g = new GameObject(name); g.SetActive(false); roots.Add(g); return g; }
		public static GameObject Prefab(string name) { var g = Engine.Prefab(name); owned.Add(g); return g; }
		// A child at a local position, on its parent's layer.
		public static GameObject Go(GameObject p, string name, bool active = true, float x = 0f, float y = 0f, float z = 0f)
		{
			var g = new GameObject(name);
			g.transform.parent = p.transform;
			g.transform.localPosition = new Vector3(x, y, z);
			g.layer = p.layer;
			g.SetActive(active);
			return g;
		}
		public static T Add<T>(GameObject p, string name, bool active = true) where T : Component { return Go(p, name, active).AddComponent<T>(); }
		public static UILabel Label(GameObject p, string name, string text = "", bool active = true) { var l = Add<UILabel>(p, name, active); l.text = text; return l; }
		public static Texture2D Tex(string name) { return new Texture2D(1, 1) { name = name }; }
		// A mesh renderer with one diffuse material per name.
		public static MeshRenderer Renderer(GameObject g, params string[] materials)
		{
			var r = g.AddComponent<MeshRenderer>();
			var m = new Material[materials.Length];
			for (int i = 0; i < m.Length; i++) m[i] = new Material(Shader.Find("Diffuse")) { name = materials[i] };
			r.materials = m;
			return r;
		}
	}
}
