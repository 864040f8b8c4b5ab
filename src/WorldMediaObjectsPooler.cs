using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pool of world media panels: the WorldMediaObjectControllers under this object, taken at
/// Awake. All start free; Get hands out a free one, or null when none is left.
/// </summary>
public class WorldMediaObjectsPooler : MonoBehaviour
{
    public static WorldMediaObjectsPooler Instance { get; private set; }

    private readonly List<WorldMediaObjectController> _allInstances = new List<WorldMediaObjectController>();
    private readonly List<WorldMediaObjectController> _freeInstances = new List<WorldMediaObjectController>();

    /// <summary>
    /// Every panel of the pool, free or in use, in a fixed order.
    /// </summary>
    public IReadOnlyList<WorldMediaObjectController> AllInstances => _allInstances;

    private void Awake()
    {
        Instance = this;
        _allInstances.AddRange(GetComponentsInChildren<WorldMediaObjectController>(true));
        _freeInstances.AddRange(_allInstances);
    }

    public WorldMediaObjectController Get()
    {
        if (_freeInstances.Count == 0)
            return null;

        var instance = _freeInstances[0];
        _freeInstances.RemoveAt(0);
        return instance;
    }

    /// <summary>
    /// A panel already free is not added twice.
    /// </summary>
    public void GiveBack(WorldMediaObjectController instance)
    {
        if (!_freeInstances.Contains(instance))
            _freeInstances.Add(instance);
    }

    /// <summary>
    /// Takes this particular panel out of the free ones, for a caller that picked it itself.
    /// </summary>
    public void ForceDequeue(WorldMediaObjectController instance)
    {
        _freeInstances.Remove(instance);
    }
}
