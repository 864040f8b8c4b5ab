/*
 * Camera state that turns the viewport toward an object and raises or lowers it to the object's
 * height, easing both over 0.4 seconds. The horizontal position stays where it was, and Exit kills
 * the ease if it is still running.
 */
using DG.Tweening;
using States;
using UnityEngine;

namespace Universe.States
{
    public class CameraInside : CameraState
    {
        private Transform _insideObject;
        private Sequence _sequence;

        public CameraInside(CameraController cameraController, Transform insideObj) : base(cameraController) 
        {
            _insideObject = insideObj;
        }

        public override void Enter()
        {
            base.Enter();

            // The end rotation comes from placing the viewport at the target height for a moment
            // and calling LookAt. The start pose is put back before tweening, all within the same
            // call, so the jump is never rendered.
            var startPos = _cameraController.viewport.position;
            var startRot = _cameraController.viewport.rotation;
            _cameraController.viewport.position = new Vector3(_cameraController.viewport.position.x, _insideObject.transform.position.y,
                 _cameraController.viewport.position.z);
            _cameraController.viewport.LookAt(_insideObject.transform.position, Vector3.up);
            var endRot = _cameraController.viewport.rotation;
            _cameraController.viewport.SetPositionAndRotation(startPos, startRot);

            _sequence = DOTween.Sequence();
            var posT = _cameraController.viewport.DOMoveY(_insideObject.transform.position.y, 0.4f);
            var rotT = _cameraController.viewport.DORotateQuaternion(endRot, 0.4f);

            _sequence.Append(posT);
            _sequence.Join(rotT);

            _sequence.Play().SetAutoKill();
        }

        /// <summary>
        /// This override is empty and has no base call, so the state does no per-frame work.
        /// </summary>
        public override void Update()
        {
        }

        public override void Exit()
        {
            _sequence?.Kill();
        }
    }
}
