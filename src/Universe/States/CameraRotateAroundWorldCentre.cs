/*
 * Camera state that orbits the camera around the world origin in a direction that can be changed
 * while it is active. Enter moves the viewport to the origin, with the camera at the viewport's
 * old pose, turns the camera toward the origin over 0.3 s and hides the wind effect. Orbiting
 * starts only after that turn completes. Any change of the media swapping mode switches the
 * controller to free moving, and Exit moves the viewport back to the camera's pose.
 */
using DG.Tweening;
using UnityEngine;

namespace Universe.States
{
    public class CameraRotateAroundWorldCentre : CameraState
    {
        private Vector2 _direction;
        private bool _lookToCentre;
        private Tween _lookTween;

        public CameraRotateAroundWorldCentre(CameraController cameraController, Vector2 dir) : base(cameraController)
        {
            _direction = dir;
        }

        public override void Enter()
        {
            base.Enter();

            _cameraController.viewport.GetPositionAndRotation(out Vector3 pos, out Quaternion rot);
            _cameraController.viewport.SetPositionAndRotation(Vector3.zero, Quaternion.identity);
            // Because the camera is a child of the viewport, the viewport is reset first and the
            // camera is placed afterwards.
            _cameraController.camera.transform.SetPositionAndRotation(pos, rot);

            // The OnComplete flag gates Update, so no orbiting happens during the 0.3 s turn.
            _lookTween = _cameraController.camera.transform.DOLookAt(Vector3.zero, .3f, AxisConstraint.None, _cameraController.camera.transform.up).OnComplete(() => _lookToCentre = true).Play();

            _cameraController.windEffect.SetActive(false);

            WorldMediasSwaper.OnMediasSwapingActivated += OnMediasSwapingActivityChanged;
        }

        public override void Update()
        {
            if (!_lookToCentre)
            {
                return;
            }

            // Horizontal input turns around the main camera's up axis, negated, and vertical input
            // turns around its right axis, both scaled by rAWCSpeed and frame time.
            _cameraController.viewport.Rotate(Camera.main.transform.up, -_direction.x * _cameraController.rAWCSpeed * Time.deltaTime, Space.World);
            _cameraController.viewport.Rotate(Camera.main.transform.right, _direction.y * _cameraController.rAWCSpeed * Time.deltaTime, Space.World);
        }

        public override void Exit()
        {
            // Killing the tween does not run OnComplete, so an exit during the turn leaves the
            // flag unset.
            _lookTween.Kill();
            Vector3 worldPos = _cameraController.camera.transform.position;
            Quaternion worldRot = _cameraController.camera.transform.rotation;
            _cameraController.camera.transform.localPosition = Vector3.zero;
            _cameraController.camera.transform.localRotation = Quaternion.identity;
            // Hands the camera's world pose back to the viewport and returns the camera to its
            // local origin.
            _cameraController.viewport.SetPositionAndRotation(worldPos, worldRot);

            _cameraController.windEffect.SetActive(true);

            WorldMediasSwaper.OnMediasSwapingActivated -= OnMediasSwapingActivityChanged;
        }

        private void EndState()
        {
            _cameraController.SetFreeMoving();
        }

        /// <summary>
        /// Lets a caller steer the orbit while the state stays active.
        /// </summary>
        public void UpdateDirection(Vector2 dir)
        {
            _direction = dir;
        }

        private void OnMediasSwapingActivityChanged(bool isSwapingMode)
        {
            // Both switching on and switching off the swapping mode end the orbit.
            EndState();
        }
    }
}
