using UnityEngine;

public class UnityAnalyticsIntegration : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// Starts the Unity Analytics SDK once, when this object starts.
		UnityEngine.Cloud.Analytics.UnityAnalytics.StartSDK ("YOUR_UNITY_ANALYTICS_PROJECT_ID");
	}
}
