/*
 * Enter subscribes Zoom and Rotate to the controller's input events and Exit removes them, so they
 * act only while this state is active. Enter moves the viewport onto the pivot while keeping the
 * camera's world position, then tweens the camera to the default distance and turns the viewport
 * to face the pivot's front. The controller's Unpivot is called when the pivot is destroyed or
 * inactive, or when a zoom goes closer than the minimum distance.
 */
using DG.Tweening;
using UnityEngine;

namespace Universe.States
{
    /// <summary>
    /// Camera state that orbits the viewport around a pivot object; movement and zoom input zoom
    /// along the local z axis, look yaws around it.
    /// </summary>
    public class CameraPivoted : CameraState
    {
        private readonly Transform _pivotObject;

        public CameraPivoted(CameraController cameraController, Transform pivotObject) : base(cameraController)
        {
            _pivotObject = pivotObject;
        }

        public override void Enter()
        {
            base.Enter();
            _cameraController.movementInput.OnPerformed += Zoom;
            _cameraController.zoomInput.OnPerformed += Zoom;
            _cameraController.lookInput.OnPerformed += Rotate;

            Vector3 newViewportPosition = _pivotObject.transform.position;
            Vector3 originalCameraPos = _cameraController.transform.position;

            // The camera is a child of the viewport, so moving the viewport drags it along;
            // restoring its world position prevents a jump, and the tween then starts from there.
            _cameraController.viewport.position = newViewportPosition;
            _cameraController.transform.position = originalCameraPos;

            // A negative local z places the camera behind the viewport's forward axis at the
            // default distance.
            _cameraController.transform.DOLocalMove(new Vector3(0, 0, -_cameraController.camData.PivotedDefaultDistance), .5f).Play();
            // The viewport faces opposite to the pivot's forward, so the camera at local -z ends
            // up in front of the pivot and looks at its front.
            _cameraController.viewport.DORotateQuaternion(Quaternion.LookRotation(-_pivotObject.transform.forward, _pivotObject.transform.up), .5f).Play();
        }

        public override void Update()
        {
            base.Update();

            if (_pivotObject == null || !_pivotObject.gameObject.activeInHierarchy)
            {
                // Unity's null check is true for a destroyed pivot, so Unpivot gets null in that
                // case and the object otherwise.
                _cameraController.Unpivot(_pivotObject == null ? null : _pivotObject.gameObject);
            }
        }

        public override void Exit()
        {
            base.Exit();
            _cameraController.movementInput.OnPerformed -= Zoom;
            _cameraController.zoomInput.OnPerformed -= Zoom;
            _cameraController.lookInput.OnPerformed -= Rotate;
        }

        /// <summary>
        /// A pinch or the mouse wheel zooms as movement forward does.
        /// </summary>
        private void Zoom(float value)
        {
            // Positive wheel or pinch values move the camera closer, the same as forward movement.
            Zoom(new Vector2(0, value));
        }

        private void Zoom(Vector2 value)
        {
            Transform target = _cameraController.transform;
            // The distance is -z, so a positive input raises z and shortens the distance; the step
            // scales with zoom speed and frame time.
            float z = value.y * _cameraController.camData.PivotedZoomSpeed * Time.deltaTime;
            Vector3 targetLocalPosition = new Vector3(target.transform.localPosition.x, target.transform.localPosition.y, target.transform.localPosition.z + z);

            // Beyond the maximum the camera is clamped there; with a maximum of 50, a target z of
            // -52 becomes -50.
            if (-targetLocalPosition.z > _cameraController.camData.PivotedMaxZoom)
            {
                targetLocalPosition.z = -_cameraController.camData.PivotedMaxZoom;
                target.transform.localPosition = targetLocalPosition;
            }
            else if (-targetLocalPosition.z < _cameraController.camData.PivotedMinZoom)
            {
                // Under the minimum the move is still applied before unpivoting; with a minimum of
                // 5, z = -4 moves the camera to -4 and then leaves the pivot.
                target.transform.localPosition = targetLocalPosition;
                _cameraController.Unpivot(_pivotObject == null ? null : _pivotObject.gameObject);
            }
            else
            {
                target.transform.localPosition = targetLocalPosition;
            }
        }

        private void Rotate(Vector2 value)
        {
            Transform target = _cameraController.viewport;
            // Only the horizontal look component is used, yawing the viewport around its own up
            // axis.
            float y = value.x * _cameraController.camData.PivotedRotationSpeed * Time.deltaTime;
            target.Rotate(target.up, y, Space.World);
        }
    }
}
