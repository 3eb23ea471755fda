/*
 * Base MonoBehaviour with empty virtual Unity lifecycle hooks for passive-skill components to
 * override.
 */
using UnityEngine;

public class PassiveSKillComponent : MonoBehaviour
{

    protected virtual void Awake()
    {
    }
    protected virtual void Start()
    {
        
    }

    protected virtual void Update()
    {
    }

    protected virtual void OnEnable()
    {

    }

    protected virtual void OnDisable()
    {
    }


}
