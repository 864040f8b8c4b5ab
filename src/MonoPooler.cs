/*
 * Ties the base pool to GameObject activity: Get activates the handed-out component's object,
 * Return deactivates it after the base bookkeeping, and the Transform overload also reparents it.
 */
using System;
using UnityEngine;

[Serializable]
public class MonoPooler<T> : Pooler<T> where T : Component
{
    public override T Get()
    {
        var instance = base.Get();
        instance.gameObject.SetActive(true);
        return instance;
    }   
    
    public override void Return(T instance)
    {
        base.Return(instance);
        instance.gameObject.SetActive(false);
    }

    public T Get(Transform parent)
    {
        var instance = Get();
        instance.transform.SetParent(parent);
        return instance;
    }
}
