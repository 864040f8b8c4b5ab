using UnityEngine;

/// <summary>
/// A planet that also goes round its orbit centre, at OrbitalSpeed degrees per second.
/// </summary>
[CreateAssetMenu(fileName = "OrbitalPlanetData", menuName = "ScriptableObjects/OrbitalPlanetData")]
public class OrbitalPlanetData : PlanetData
{
    [SerializeField] private float _orbitalSpeed = 1f;

    public float OrbitalSpeed => _orbitalSpeed;
}
