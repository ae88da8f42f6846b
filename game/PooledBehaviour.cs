/*
 * Base for pooled objects; Pool calls OnSpawn after activating a copy and OnDespawn after
 * deactivating it.
 */
using UnityEngine;

public class PooledBehaviour : MonoBehaviour
{
    public virtual void OnSpawn()
    {
        
    }

    public virtual void OnDespawn()
    {
        
    }
}
