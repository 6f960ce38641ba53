// Small working replacement for the NGUI library: tweens that move a value from `from` to `to` over `duration` seconds.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	float mFactor, mDirection = 1f;

	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
		Update();
	}
	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	public void ResetToBeginning() { mFactor = mDirection < 0f ? 1f : 0f; OnUpdate(mFactor); }
	public void SetOnFinished(EventDelegate del) { onFinished.Clear(); onFinished.Add(del); }
	public void RemoveOnFinished(EventDelegate del) { onFinished.Remove(del); }

	// Advances by the frame time; at either end the tween stops and runs onFinished.
	void Update()
	{
		mFactor += duration > 0f ? mDirection * Time.deltaTime / duration : mDirection;
		if (mFactor < 0f || mFactor > 1f || duration <= 0f)
		{
			mFactor = Mathf.Clamp01(mFactor);
			OnUpdate(mFactor);
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
		else OnUpdate(mFactor);
	}

	protected abstract void OnUpdate(float factor);
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;
	protected override void OnUpdate(float f) { transform.localPosition = from + (to - from) * f; }
}

public class TweenRotation : UITweener
{
	public Vector3 from, to;
	protected override void OnUpdate(float f) { transform.localRotation = Quaternion.Slerp(Quaternion.Euler(from), Quaternion.Euler(to), f); }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;
	protected override void OnUpdate(float f) { transform.localScale = from + (to - from) * f; }
}

// Fades the UIRect (widget or panel) on the same object.
public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f;
	protected override void OnUpdate(float f) { GetComponent<UIRect>().alpha = from + (to - from) * f; }
}

// Moves the object between two other transforms.
public class TweenTransform : UITweener
{
	public Transform from, to;
	protected override void OnUpdate(float f)
	{
		transform.position = from.position + (to.position - from.position) * f;
		transform.rotation = Quaternion.Slerp(from.rotation, to.rotation, f);
	}
}
