/*
 * Camera state that spins the view around the world origin until the player starts moving or
 * looking. Enter moves the viewport to the origin and puts the camera where the viewport was.
 * Turning the viewport in Update then carries the camera in a circle around the origin at the
 * configured speed. A start of movement or look input asks the controller to end the ride.
 */
using UnityEngine;

namespace Universe.States
{
    public class CameraRide : CameraState
    {
        public CameraRide(CameraController cameraController) : base(cameraController)
        {
        }

        public override void Enter()
        {
            base.Enter();

            _cameraController.movementInput.OnStarted += EndState;
            _cameraController.lookInput.OnStarted += EndState;

            Vector3 pos = _cameraController.viewport.position;
            Quaternion rot = _cameraController.viewport.rotation;
            // The viewport is reset before the camera is placed, because the camera is its child
            // and would otherwise move again.
            _cameraController.viewport.SetPositionAndRotation(Vector3.zero, Quaternion.identity);
            _cameraController.camera.transform.SetPositionAndRotation(pos, rot);
        }

        public override void Update()
        {
            // Rotates around world up at the configured speed in degrees per second.
            _cameraController.viewport.Rotate(Vector3.up, _cameraController.camData.StartRotatingSpeed * Time.deltaTime);
        }

        public override void Exit()
        {
            _cameraController.movementInput.OnStarted -= EndState;
            _cameraController.lookInput.OnStarted -= EndState;

            // Reverses Enter: the viewport takes the camera's world position and rotation, and
            // the camera returns to its local origin.
            Vector3 pos = _cameraController.camera.transform.position;
            Quaternion rot = _cameraController.camera.transform.rotation;
            _cameraController.camera.transform.localPosition = Vector3.zero;
            _cameraController.camera.transform.localRotation = Quaternion.identity;
            _cameraController.viewport.SetPositionAndRotation(pos, rot);
        }

        /// <summary>
        /// The input delta is ignored; any start of movement or look input ends the ride.
        /// </summary>
        private void EndState(Vector2 delta)
        {
            _cameraController.OnRideEnd();
        }
    }
}
