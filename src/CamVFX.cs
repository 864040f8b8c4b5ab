/*
 * Base for camera particle effects: On and Off toggle the GameObject, and StartEmit does nothing
 * unless overridden.
 */
using UnityEngine;

public class CamVFX : MonoBehaviour
{
    [SerializeField] protected ParticleSystem _particle;
    public void On()
    {
        gameObject.SetActive(true);
    }
    public void Off()
    {
        gameObject.SetActive(false);
    }
    public virtual void StartEmit()
    {

    }
}
