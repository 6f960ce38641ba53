using System.Linq;
using MSP_Input;
using UnityEngine;
using VeldaLin.Decals;
using Xunit;
using static Game;

// The plug-in scripts kept in src/, in a started quick race on track_01.
public class PluginScriptTests
{
	[Fact]
	public void VirtualStickAndTouchpadAxes_HudTextsFollowTheCars_DecalQuadKeepsItsSize()
	{
		StartQuickRace();
		// A finger put down on the stick (centre 0.25 across, 0.7 down the screen) and dragged past its rim to the right.
		Do("tilt 0", "touch 2 320 216", "touch 2 420 216");
		Assert.True((VirtualJoystick.GetAxis("Joystick") - new Vector2(1f, 0f)).magnitude < 1e-4f);
		Do("untouch 2");
		Assert.Equal(Vector2.zero, VirtualJoystick.GetAxis("Joystick"));
		// A 64 px swipe on the touchpad, 0.35 of the screen wide.
		Do("touch 3 900 300", "touch 3 964 300");
		Assert.Equal(64f / 1280f / 0.35f, VirtualTouchpad.GetAxis("Touchpad").x, 4);
		Do("untouch 3");

		// Each car has its floating text under the HUD root, and the text moves with the car.
		var cars = MainObjectScript.m_script.players.Select(p => p.GetComponent<ChatParticipant>()).ToList();
		var texts = cars.Select(c => c.hudText.transform.parent).ToList();
		Assert.All(texts, t => Assert.Same(HUDRoot.go.transform, t.parent));
		var at = texts.Select(t => t.position).ToList();
		Do("axis Vertical 1", "wait 1");
		Assert.All(Enumerable.Range(0, 8), i => Assert.True((texts[i].position - at[i]).magnitude > 0.01f, cars[i].name));

		// The painted start line spans the road, 20 m, flat on the asphalt; frozen, its scale is in the mesh and it draws the same.
		var quad = Shown("Finish line/Start line paint").GetComponent<qd_Decal>();
		var mesh = quad.GetComponent<MeshFilter>().sharedMesh;
		Assert.Equal(new[] { new Vector2(1f, 0f), Vector2.zero, new Vector2(1f, 0.5f), new Vector2(0f, 0.5f) }, mesh.uv);
		var drawn = mesh.vertices.Select(v => quad.transform.TransformPoint(v)).ToArray();
		Assert.Equal(20f, drawn.Max(v => v.z) - drawn.Min(v => v.z), 3);
		Assert.All(drawn, v => Assert.Equal(0.01f, v.y, 3));
		quad.FreezeTransform();
		Assert.Equal(Vector3.one, quad.transform.localScale);
		Assert.All(Enumerable.Range(0, 4), i => Assert.True((quad.transform.TransformPoint(mesh.vertices[i]) - drawn[i]).magnitude < 1e-4f));
	}
}
