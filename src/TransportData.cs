using UnityEngine;

/// <summary>
/// A vehicle's settings; every vehicle has a top speed.
/// </summary>
[CreateAssetMenu(fileName = "TransportData", menuName = "ScriptableObjects/Transport/TransportData")]
public class TransportData : ScriptableObject
{
    [SerializeField] private float _maxSpeed = 10f;

    public float MaxSpeed => _maxSpeed;
}
