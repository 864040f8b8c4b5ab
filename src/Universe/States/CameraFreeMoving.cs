/*
 * Camera state for manual flying. While the state is entered, movement input slides the viewport
 * along its own forward and right axes and look input turns it. Each press drops the speed to
 * zero, and a coroutine on the controller ramps it back to MoveMaxSpeed over
 * MoveAccelerationPeriod. Releasing stops the ramp and restores full speed. Enter also moves any
 * local offset left on the controller onto the viewport.
 */
using Cinemachine;
using System.Collections;
using UnityEngine;

namespace Universe.States
{
    public class CameraFreeMoving : CameraState
    {
        private float _moveSpeed;
        private Coroutine _moveSpeedIncreaser;

        public CameraFreeMoving(CameraController cameraController) : base(cameraController) 
        {
            _moveSpeed = _cameraController.camData.MoveMaxSpeed;
        }

        public override void Enter()
        {
            base.Enter();

            // Enter and Exit must alternate: a second Enter adds these handlers again, and each
            // move and look is then applied twice.
            _cameraController.movementInput.OnStarted += MoveStart;
            _cameraController.movementInput.OnPerformed += Move;
            _cameraController.movementInput.OnCanceled += MoveEnd;

            _cameraController.lookInput.OnPerformed += Look;

            if (_cameraController.transform.localPosition != Vector3.zero || _cameraController.transform.localEulerAngles != Vector3.zero)
            {
                var posRot = _cameraController.camera.transform.GetPositionAndRotation();
                _cameraController.viewport.transform.SetPositionAndRotation(posRot.Pos, posRot.Rot);
                _cameraController.transform.localPosition = Vector3.zero;
                _cameraController.camera.transform.localRotation = Quaternion.identity;
            }
        }

        public override void Exit()
        {
            _cameraController.movementInput.OnStarted -= MoveStart;
            _cameraController.movementInput.OnPerformed -= Move;
            _cameraController.movementInput.OnCanceled -= MoveEnd;

            _cameraController.lookInput.OnPerformed -= Look;
        }

        private void MoveStart(Vector2 value)
        {
            // The coroutine runs on the controller's MonoBehaviour, and its handle is kept so
            // MoveEnd can stop it.
            _moveSpeedIncreaser = _cameraController.StartCoroutine(WaitBeforeIncreaseMoveSpeed());
        }

        private void Move(Vector2 value)
        {
            // The y axis moves forward and back and the x axis strafes, each scaled by the current
            // ramped speed and the frame time. Example: speed 10 and y 1 at 0.02 s per frame moves
            // 0.2 units forward.
            _cameraController.viewport.position += _moveSpeed * value.y * Time.deltaTime * _cameraController.viewport.forward;
            _cameraController.viewport.position += _moveSpeed * value.x * Time.deltaTime * _cameraController.viewport.right;
        }

        private void MoveEnd(Vector2 value)
        {
            if (_moveSpeedIncreaser != null)
                _cameraController.StopCoroutine(_moveSpeedIncreaser);
            _moveSpeed = _cameraController.camData.MoveMaxSpeed;
        }

        private void Look(Vector2 value)
        {
            // Upward input gives a negative x rotation, which tilts the view up; Space.Self turns
            // the viewport about its own current axes.
            _cameraController.viewport.Rotate(-value.y * _cameraController.camData.LookSpeed * Time.deltaTime,
                value.x * _cameraController.camData.LookSpeed * Time.deltaTime, 0, Space.Self);
        }

        private IEnumerator WaitBeforeIncreaseMoveSpeed()
        {
            _moveSpeed = 0;

            // Linear ramp in which each frame adds MoveMaxSpeed times that frame's share of the
            // period. Example: max 10, period 0.5 s at 60 fps adds about 0.33 per frame and
            // reaches roughly 10 after 30 frames. The speed then stays there until MoveEnd.
            for(float time = 0f; time < _cameraController.camData.MoveAccelerationPeriod; time += Time.deltaTime)
            {
                _moveSpeed += _cameraController.camData.MoveMaxSpeed * Time.deltaTime / _cameraController.camData.MoveAccelerationPeriod;

                yield return null;
            }
        }
    }
}
