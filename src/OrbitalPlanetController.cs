/*
 * Starts the planet in an orbital rotation state instead of the base rotation, and exposes its
 * orbit object.
 */
using UnityEngine;

using Universe.States;


public class OrbitalPlanetController : PlanetController
{
    [SerializeField] GameObject _orbit;
    public GameObject Orbit => _orbit;

    protected override void Start()
    {
        Initialize(new PlanetRotationOrbital(this));
    }
    protected override void Update()
    {
        base.Update();
    }
}
