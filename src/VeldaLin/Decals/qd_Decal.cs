/*
 * Decal component that stores its texture and atlas UV rectangle, writes that rectangle into its
 * quad's shared mesh, and can bake the object's scale into the mesh vertices.
 */
using UnityEngine;

namespace VeldaLin.Decals
{
	[RequireComponent( typeof(MeshFilter) )]
	[RequireComponent( typeof(MeshRenderer) )]
	public class qd_Decal : MonoBehaviour
	{
		[SerializeField, HideInInspector]
		Texture2D _texture;

		[SerializeField, HideInInspector]
		Rect _rect;

		public Texture2D texture	{ get { return _texture; } }
		
		public void SetTexture(Texture2D tex)
		{
			_texture = tex;
		}
		
		public void SetUVRect(Rect r)
		{
			_rect = r;

			// UVs per vertex: 0 lower right, 1 lower left, 2 upper right, 3 upper left. The mesh
			// needs exactly four vertices, and the change reaches every object using this shared
			// mesh.
			Vector2[] uv = new Vector2[4]
			{
				new Vector2(_rect.x + _rect.width,	_rect.y),
				new Vector2(_rect.x,				_rect.y),
				new Vector2(_rect.x + _rect.width,	_rect.y + _rect.height),
				new Vector2(_rect.x,				_rect.y + _rect.height)
			};

			GetComponent<MeshFilter>().sharedMesh.uv = uv;
		}

		public void FreezeTransform()
		{
			Vector3 scale = transform.localScale;
			
			Mesh m = transform.GetComponent<MeshFilter>().sharedMesh;
			
			Vector3[] vertices = m.vertices;
			
			// Keeps the rendered size: a vertex at (0.5,0,0.5) with scale (2,1,2) becomes (1,0,1)
			// once the scale is reset to one.
			for(int i = 0; i < vertices.Length; i++)
				vertices[i] = Vector3.Scale( vertices[i], scale );

			m.vertices = vertices;
			
			transform.localScale = Vector3.one;
		}
	}
}
