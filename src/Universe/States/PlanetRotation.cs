/*
 * Planet states that spin a planet around its own up axis each frame at its data's speed. The
 * orbital variant also turns the planet's orbit object at the orbital speed.
 */
using UnityEngine;

namespace Universe.States
{
    public class PlanetRotation : State
    {
        protected readonly PlanetController _planetController;

        public PlanetRotation(PlanetController planetController)
        {
            _planetController = planetController;
        }

        public override void Update()
        {
            RotateAroundY();
        }

        private void RotateAroundY()
        {
            // Rotate takes degrees, so Speed is read as degrees per second.
            float rotationAmount = _planetController.GetPlanetData<PlanetData>().Speed * Time.deltaTime;
            _planetController.Planet.transform.Rotate(Vector3.up * rotationAmount, Space.Self);
        }
    }

    public class PlanetRotationOrbital : PlanetRotation
    {
        /// <summary>
        /// Accepts only an orbital controller, which makes the cast in RotateOrbital valid.
        /// </summary>
        public PlanetRotationOrbital(OrbitalPlanetController orbitalPlanetController) : base(orbitalPlanetController)
        {
        }

        public override void Update()
        {
            // The self-spin runs first and the orbit turn follows on the same frame.
            base.Update();
            RotateOrbital();
        }

        private void RotateOrbital()
        {
            float rotationAmount = _planetController.GetPlanetData<OrbitalPlanetData>().OrbitalSpeed * Time.deltaTime;
            ((OrbitalPlanetController)_planetController).Orbit.transform.Rotate(Vector3.up * rotationAmount, Space.Self);
        }
    }
}
