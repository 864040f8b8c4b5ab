/*
 * Camera state that moves the viewport toward a target object at a fixed speed while turning it to
 * face the target. Movement stops at the distance where the target fills the screen. The
 * controller is told of arrival once movement has stopped and the facing is within one degree.
 */
using UnityEngine;

namespace Universe.States
{
    public class MoveToObject : CameraState
    {
        private readonly GameObject _target;
        /// <summary>
        /// Computed once in Enter, so a change in the target's size or the camera later is not
        /// picked up.
        /// </summary>
        private float _distanceFromTarget;
        /// <summary>
        /// Units per second; scaled by frame time in MoveAndLookAtTarget.
        /// </summary>
        private readonly float _moveSpeed = 500;
        private readonly float _lookSpeed = 3f;

        public MoveToObject(CameraController cameraController, GameObject targetObject) : base(cameraController)
        {
            _target = targetObject;
        }

        public override void Enter()
        {
            base.Enter();

            _distanceFromTarget = CameraExtensions.GetDistanceFromObjectToFillScreen(Camera.main, _target);

            // When the camera is offset from the viewport, the viewport jumps to the camera's
            // position and the camera returns to its local origin; rotation is not reset.
            if (_cameraController.transform.localPosition != Vector3.zero || _cameraController.transform.localEulerAngles != Vector3.zero)
            {
                _cameraController.viewport.transform.position = _cameraController.transform.position;
                _cameraController.transform.localPosition = Vector3.zero;
            }
        }

        public override void Update()
        {
            base.Update();
            MoveAndLookAtTarget();
        }

        private void MoveAndLookAtTarget()
        {
            Vector3 direction = _target.transform.position - _cameraController.viewport.position;
            float distanceFromTarget = direction.magnitude;

            float moveSpeed = _moveSpeed * Time.deltaTime;
            // Inside the fill distance, movement stops but turning continues.
            if (distanceFromTarget <= _distanceFromTarget)
            {
                moveSpeed = 0;
            }

            // MoveTowards never overshoots, so a large step stops exactly at the target's
            // position.
            _cameraController.viewport.position = Vector3.MoveTowards(_cameraController.viewport.position, _target.transform.position, moveSpeed);

            Quaternion lookRotation = Quaternion.LookRotation(direction, _cameraController.camera.transform.up);
            // Eases a fraction of the remaining angle each frame; at 60 fps a factor of 3 closes
            // about 5 percent per frame.
            _cameraController.viewport.rotation = Quaternion.Slerp(_cameraController.viewport.rotation, lookRotation, _lookSpeed * Time.deltaTime);

            // Arrival needs both a stopped move and an angle under 1 degree, so a slow turn delays
            // it after the camera has stopped.
            if (moveSpeed == 0 && Quaternion.Angle(lookRotation, _cameraController.viewport.rotation) < 1)
            {
                _cameraController.OnMovedToObject();
            }
        }
    }
}
