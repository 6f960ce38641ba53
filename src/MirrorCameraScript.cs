/*
 * Renders a horizontally mirrored camera view, reversing back-face culling during its render so
 * flipped geometry still draws.
 */
using UnityEngine;

public class MirrorCameraScript : MonoBehaviour {
	Camera cam;
	
	// Use this for initialization
	void Start () {
		cam = gameObject.camera;
		Matrix4x4 mat = cam.projectionMatrix;
		mat *= Matrix4x4.Scale(new Vector3(-1,1,1));
		cam.projectionMatrix = mat;
	}
	
	void OnPreRender() {
		GL.SetRevertBackfacing(true);
	}
	
	void OnPostRender() {
		GL.SetRevertBackfacing(false);
	}
}
