// Plain stand-in for the War FX effect script: destroys its object once its particle effect has played.
using UnityEngine;

public class WFX_AutoDestructShuriken : MonoBehaviour
{
    void Update()
    {
        if (!GetComponent<ParticleSystem>().IsAlive(true)) Destroy(gameObject);
    }
}
