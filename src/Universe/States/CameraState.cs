/*
 * Base for camera states: stores the controller that subclasses move, and gives Enter an empty
 * body.
 */
using UnityEngine;

namespace Universe.States
{
    public class CameraState : State
    {
        protected CameraController _cameraController;

        public CameraState(CameraController cameraController)
        {
            _cameraController = cameraController;
        }

        public override void Enter()
        {
        }
    }
}
