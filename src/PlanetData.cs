using UnityEngine;

/// <summary>
/// A planet's settings: how fast it spins around its own axis, in degrees per second.
/// </summary>
[CreateAssetMenu(fileName = "PlanetData", menuName = "ScriptableObjects/PlanetData")]
public class PlanetData : ScriptableObject
{
    [SerializeField] private float _speed = 2f;

    public float Speed => _speed;
}
