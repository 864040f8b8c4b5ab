/*
 * Camera state that hands the view to the controller's follow camera: Enter points its Follow and
 * LookAt at the given transforms and switches it on, and Exit switches it off again.
 */
using States;
using UnityEngine;

namespace Universe.States
{
    public class CameraFollowing : CameraState
    {
        private readonly Transform _objectToFollow;
        private readonly Transform _objectTooLook;

        public CameraFollowing(CameraController cameraController, Transform objectToFollow, Transform objectToLook) : base(cameraController)
        {
            _objectToFollow = objectToFollow;
            _objectTooLook = objectToLook;
        }

        public override void Enter()
        {
            _cameraController.followObjectCamera.Follow = _objectToFollow;
            _cameraController.followObjectCamera.LookAt = _objectTooLook;
            _cameraController.followObjectCamera.gameObject.SetActive(true);
        }

        public override void Exit()
        {
            _cameraController.followObjectCamera.gameObject.SetActive(false);

            // If the controller transform carries a local offset, the camera's current world pose
            // is copied onto the viewport and the offsets are cleared, so the next state starts
            // from the viewport without leftover offset.
            if (_cameraController.transform.localPosition != Vector3.zero || _cameraController.transform.localEulerAngles != Vector3.zero)
            {
                var posRot = _cameraController.camera.transform.GetPositionAndRotation();
                _cameraController.viewport.transform.SetPositionAndRotation(posRot.Pos, posRot.Rot);
                _cameraController.transform.localPosition = Vector3.zero;
                _cameraController.camera.transform.localRotation = Quaternion.identity;
            }
        }
    }
}
