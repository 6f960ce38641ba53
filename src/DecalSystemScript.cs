/*
 * Turns a downward ray hit into a projected decal cut onto the hit object's mesh. Start creates
 * one DecalsMesh and one DecalsMeshCutter that every DrawDecal call reuses, so Start must run
 * before DrawDecal. Each successful hit spawns its own DS_Decals instance from the prefab and
 * records it in a first-in, first-out list capped at m_MaximumNumberOfDecals. A shared UV
 * rectangle index advances after each decal, so consecutive decals take successive atlas cells.
 */
using UnityEngine;
using System.Collections.Generic;
using Edelweiss.DecalSystem;

public class DecalSystemScript : MonoBehaviour {

	[SerializeField]
	private DS_Decals m_DecalsPrefab;

	private DecalsMesh m_DecalsMesh;

	private DecalsMeshCutter m_DecalsMeshCutter;

	private List<DS_Decals> m_DecalsInstances = new List<DS_Decals>();

	[SerializeField]
	private int m_MaximumNumberOfDecals = 50;

	[SerializeField]
	private float m_DecalProjectorOffset = 0.5f;

	[SerializeField]
	private Vector3 m_DecalProjectorScale = new Vector3(0.4f, 2.0f, 0.4f);

	[SerializeField]
	private float m_MeshOffset;

	[SerializeField]
	private float m_CullingAngle = 80.0f;
	
	private int m_UVRectangleIndex = 7; 



	/// <summary>
	/// Moves to the next UV rectangle; past the instance's last rectangle it wraps back to 7. For
	/// example, with 10 rectangles the index cycles 7, 8, 9, 7.
	/// </summary>
	private void NextUVRectangleIndex (DS_Decals a_DecalsInstance)
	{
		m_UVRectangleIndex = m_UVRectangleIndex + 1;

		if (m_UVRectangleIndex >= a_DecalsInstance.CurrentUvRectangles.Length)
			m_UVRectangleIndex = 7;
	}

	

	void Start()
	{
		m_DecalsMesh = new DecalsMesh();
		m_DecalsMeshCutter = new DecalsMeshCutter();
	}
	
	/// <summary>
	/// Only colliders on layer 11 are hit by the decal raycast.
	/// </summary>
	private int scan_layer_mask = 1 << 11;

	public void DrawDecal(Vector3 pos, Vector3 direction)
	{
		RaycastHit hit;
		Ray ray = new Ray(pos, direction);
		// Hits on objects with a Rigidbody are skipped, so decals land only on surfaces without
		// one.
		if ( Physics.Raycast(ray, out hit, Mathf.Infinity, scan_layer_mask) && hit.rigidbody == null ) 
		{
			// Backs the projector off from the surface along the ray, so its volume spans the hit
			// point.
			Vector3 projectorPosition = hit.point - m_DecalProjectorOffset * ray.direction.normalized;
			// The orientation comes from the main camera's forward, not the ray; a random spin
			// about Y then varies each decal's look.
			Quaternion projectorRotation = ProjectorRotationUtility.ProjectorRotation(Camera.main.transform.forward, Vector3.up);

			Quaternion spin_rotation = Quaternion.Euler(0, Random.Range(0f, 360f), 0);
			projectorRotation *= spin_rotation; 

			MeshCollider meshCollider = hit.collider.GetComponent<MeshCollider>();
			MeshFilter meshFilter = hit.collider.GetComponent<MeshFilter>();
			MeshRenderer meshRenderer = hit.collider.GetComponent<MeshRenderer>();
			if(meshCollider != null || meshFilter != null)
			{
				Mesh mesh = null;

				// The MeshCollider's mesh takes priority over the MeshFilter's when both exist.
				if(meshCollider != null)
				{
					mesh = meshCollider.sharedMesh;
				}
				else if (meshFilter != null)
				{
					mesh = meshFilter.sharedMesh;
				}

				// The oldest decal goes and a new one is made only when the surface has a mesh.
				if(mesh != null)
				{
					// When the cap is reached, the oldest entry is dropped first, so the list
					// never grows past the maximum.
					if(m_DecalsInstances.Count >= m_MaximumNumberOfDecals)
					{
						DS_Decals instance = m_DecalsInstances[0];
						// The entry may already be destroyed, but it is still removed from the
						// list.
						if (instance != null)
							Destroy(instance.gameObject);
						m_DecalsInstances.RemoveAt(0);
					}

					DS_Decals decalsInstance = Instantiate(m_DecalsPrefab) as DS_Decals;

					m_DecalsMesh.Initialize(decalsInstance);

					DecalProjector decalProjector = new DecalProjector(projectorPosition, projectorRotation, m_DecalProjectorScale, m_CullingAngle, m_MeshOffset, m_UVRectangleIndex, m_UVRectangleIndex);

					m_DecalsInstances.Add(decalsInstance);
					m_DecalsMesh.AddProjector(decalProjector);

					// Both matrices are passed so the mesh can be brought into world space for
					// cutting against the projector.
					Matrix4x4 ColliderWorldToLocalMatrix = hit.collider.transform.worldToLocalMatrix;
					Matrix4x4 ColliderLocalToWorldMatrix = hit.collider.transform.localToWorldMatrix; 

					m_DecalsMesh.Add(mesh, ColliderWorldToLocalMatrix, ColliderLocalToWorldMatrix);

					// Cutting, then offsetting, then pushing to the instance is the order the
					// decal geometry needs before it is shown.
					m_DecalsMeshCutter.CutDecalsPlanes(m_DecalsMesh);

					m_DecalsMesh.OffsetActiveProjectorVertices();

					decalsInstance.UpdateDecalsMeshes(m_DecalsMesh);

					// Copying the surface's lightmap index and tiling makes the decal share the
					// surface's baked lighting.
					if(meshRenderer != null)
					{
						decalsInstance.DecalsMeshRenderers[0].MeshRenderer.lightmapIndex = meshRenderer.lightmapIndex; 
						decalsInstance.DecalsMeshRenderers[0].MeshRenderer.lightmapTilingOffset = meshRenderer.lightmapTilingOffset; 
					}

					NextUVRectangleIndex(decalsInstance);
				}
			}
		}
	}
}
