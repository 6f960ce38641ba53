// Plain stand-in for the Fast Decals renderer and the Edelweiss decal system: decals are recorded, nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

// Immediate-mode decals: what was drawn in the latest frame that drew any.
public class FastDecalsRenderer : MonoBehaviour
{
    public readonly List<Vector3> decals = new List<Vector3>();
    int frame = -1;

    void Add(Vector3 position) { if (frame != Time.frameCount) { frame = Time.frameCount; decals.Clear(); } decals.Add(position); }
    public void DrawDecal(Vector3 position, Vector2 size, int spriteIndex, Color32 color, Quaternion rotation) { Add(position); }
    public void DrawDecal(Vector3 position, float size, int spriteIndex, Quaternion rotation) { Add(position); }
}

namespace Edelweiss.DecalSystem
{
    public class DecalProjector
    {
        public Vector3 Position;
        public DecalProjector(Vector3 position, Quaternion rotation, Vector3 scale, float cullingAngle, float meshOffset, int uvRectangleIndex, int uv2RectangleIndex)
        {
            Position = position;
        }
    }

    // Collects projectors for one decals instance; no geometry is cut.
    public class DecalsMesh
    {
        public readonly List<DecalProjector> Projectors = new List<DecalProjector>();
        public void Initialize(DS_Decals decals) { Projectors.Clear(); }
        public void AddProjector(DecalProjector projector) { Projectors.Add(projector); }
        public void Add(Mesh mesh, Matrix4x4 worldToLocalMatrix, Matrix4x4 localToWorldMatrix) { }
        public void OffsetActiveProjectorVertices() { }
    }

    public class DecalsMeshCutter
    {
        public void CutDecalsPlanes(DecalsMesh decalsMesh) { }
    }

    public class DecalsMeshRenderer { public MeshRenderer MeshRenderer; }

    // A decals object: keeps the projectors it was updated with.
    public class DS_Decals : MonoBehaviour
    {
        public Rect[] CurrentUvRectangles = new Rect[8];
        public readonly List<DecalProjector> Projectors = new List<DecalProjector>();
        public DecalsMeshRenderer[] DecalsMeshRenderers;

        public void UpdateDecalsMeshes(DecalsMesh decalsMesh)
        {
            Projectors.Clear();
            Projectors.AddRange(decalsMesh.Projectors);
            if (DecalsMeshRenderers == null) DecalsMeshRenderers = new[] { new DecalsMeshRenderer { MeshRenderer = gameObject.AddComponent<MeshRenderer>() } };
        }
    }

    public static class ProjectorRotationUtility
    {
        // Looks along the projection direction.
        public static Quaternion ProjectorRotation(Vector3 forward, Vector3 upwards) { return Quaternion.LookRotation(forward, upwards); }
    }
}
