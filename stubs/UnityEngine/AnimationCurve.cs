// Plain stand-in for the Unity engine: keyframed curves (AnimationCurve, Keyframe).
namespace UnityEngine
{
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0; }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{ this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[System.Serializable]
	public class AnimationCurve
	{
		// Sorted by time.
		public Keyframe[] keys;
		/// <summary>
		/// The passed array itself is kept and exposed, so editing it changes the curve here; Unity
		/// copies keys in and out.
		/// </summary>
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		// Hermite interpolation with the keys' tangents; clamped outside the keys.
		public float Evaluate(float t)
		{
			if (keys.Length == 0) return 0;
			if (t <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				Keyframe a = keys[i - 1], b = keys[i];
				if (t > b.time) continue;
				float dt = b.time - a.time;
				if (dt <= 0) return b.value;
				float s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
				return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent
					+ (3 * s2 - 2 * s3) * b.value + (s3 - s2) * dt * b.inTangent;
			}
			return keys[keys.Length - 1].value;
		}
	}
}
