/*
 * Base for the VFX components. It holds the exposed property name _id and, in Awake, caches the
 * VisualEffect on the same object for subclasses to use.
 */
using UnityEngine;
using UnityEngine.VFX;

[RequireComponent(typeof(VisualEffect))]
public class VFXPropertySeter : MonoBehaviour
{
    [SerializeField] protected string _id;

    protected VisualEffect _visualEffect;

    protected virtual void Awake()
    {
        _visualEffect = GetComponent<VisualEffect>();
    }
}
