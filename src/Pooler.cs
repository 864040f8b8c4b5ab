/*
 * Pools a fixed set of serialized instances, split into a queue of free ones and a set of used
 * ones. Get dequeues a free instance or, when none is left, recycles one already in use; Return
 * and Reset move instances back to the queue. The queue is filled from the serialized list only in
 * OnAfterDeserialize, so the pooler must be deserialized before use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


[Serializable]
public class Pooler<T> : IPooler<T>, IResetable, ISerializationCallbackReceiver
{
    [SerializeField] protected List<T> _instances;
    private readonly HashSet<T> _usedInstances = new();
    
    private Queue<T> _reservedInstances;


    public int Capacity => _instances.Count;
    public bool HasFreeObject => _reservedInstances.Count > 0;

    public virtual T Get()
    {
        T instance;
        if (_reservedInstances.Count > 0)
        {
            instance = _reservedInstances.Dequeue();
        }
        else
        {
            // HashSet enumeration order is unspecified, so the reclaimed instance is any current
            // user, not necessarily the oldest; with zero capacity First throws.
            instance = _usedInstances.First();
            // Calling the virtual Return also runs the MonoPooler deactivate step, which Get then
            // undoes; the queue entry Return adds is taken off again.
            Return(instance);
            _reservedInstances.Dequeue();
        }

        _usedInstances.Add(instance);

        return instance;
    }

    public virtual void Return(T instance)
    {
        _usedInstances.Remove(instance);
        
        _reservedInstances.Enqueue(instance);
    }
    
    public IEnumerable<T> GetActiveInstances() => _usedInstances;
    
    

    public IEnumerable<T> GetAllInstances() => _reservedInstances.Concat(_usedInstances);

    public virtual void Reset()
    {
        foreach (var elem in _usedInstances)
        {
            _reservedInstances.Enqueue(elem);
        }
        
        _usedInstances.Clear();
    }

    public void OnBeforeSerialize()
    {
    }
    public void OnAfterDeserialize()
    {
        _reservedInstances ??= new Queue<T>(_instances);
    }
}
