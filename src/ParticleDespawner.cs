/*
 * Returns this effect's object to the pool when its particles stop.
 */
using UnityEngine;

public class ParticleDespawner : MonoBehaviour
{
    private void OnParticleSystemStopped()
    {
        PoolManager.Instance.Despawn(gameObject);
    }
}
