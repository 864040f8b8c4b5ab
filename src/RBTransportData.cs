using UnityEngine;

/// <summary>
/// Settings of a vehicle moved by a Rigidbody.
/// </summary>
[CreateAssetMenu(fileName = "RBTransportData", menuName = "ScriptableObjects/Transport/RBTransportData")]
public class RBTransportData : TransportData
{
}
