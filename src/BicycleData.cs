using UnityEngine;

/// <summary>
/// Settings of a bicycle.
/// </summary>
[CreateAssetMenu(fileName = "BicycleData", menuName = "ScriptableObjects/Transport/BicycleData")]
public class BicycleData : WheelnedTransportData
{
}
