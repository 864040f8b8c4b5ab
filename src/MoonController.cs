/*
 * Adds nothing of its own; it runs the orbital planet controller's start and update.
 */
using UnityEngine;
using Zenject;

public class MoonController : OrbitalPlanetController
{
    protected override void Start ()
    {
        base.Start();
    }
    protected override void Update ()
    {
        base.Update();
    }
}
