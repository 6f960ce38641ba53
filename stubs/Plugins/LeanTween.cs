// Plain stand-in for the LeanTween library: local-Y moves run frame by frame on a hidden runner object.
using System.Collections.Generic;
using UnityEngine;

// One running tween: moves the object's local Y from where it was to `to` over `time` seconds.
public class LTDescr
{
    internal GameObject target;
    internal float from, to, time, passed;
}

public class LeanTween : MonoBehaviour
{
    static LeanTween runner;
    readonly List<LTDescr> tweens = new List<LTDescr>();

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        if (runner == null) runner = new GameObject("~LeanTween").AddComponent<LeanTween>();
        var d = new LTDescr { target = gameObject, from = gameObject.transform.localPosition.y, to = to, time = time };
        runner.tweens.Add(d);
        return d;
    }

    void Update()
    {
        foreach (var d in tweens.ToArray())
        {
            d.passed += Time.deltaTime;
            float k = d.time > 0f ? Mathf.Clamp01(d.passed / d.time) : 1f;
            if (d.target != null) { var p = d.target.transform.localPosition; p.y = Mathf.Lerp(d.from, d.to, k); d.target.transform.localPosition = p; }
            if (k >= 1f || d.target == null) tweens.Remove(d);
        }
    }
}
