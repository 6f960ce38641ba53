using UnityEngine;
using System.Collections;

/// <summary>
/// Destroying effect.
/// </summary>
public class AutoDestroyScript : MonoBehaviour {

    /// <summary>
    /// Time after which this gameObject will be destroyed.
    /// </summary>
    public float time_to_destroy = 10f;
    void Start() { 
        StartCoroutine(WaitToDestroy());
    }

    private IEnumerator WaitToDestroy() { 
		
        // Delay is read once at Start and follows Time.timeScale, so pausing postpones
        // destruction.
        yield return new WaitForSeconds(time_to_destroy);
        Destroy(gameObject);
    }
}
