/*
 * Camera state that glides the viewport to a fixed position and rotation over one second, then
 * notifies the controller through OnAutoMoveEnd. Leaving the state kills the sequence and stops
 * the glide where it is.
 */
using DG.Tweening;
using States;
using UnityEngine;

namespace Universe.States
{
    public class CameraAutoMove : CameraState
    {
        private readonly PosRot _target;
        private Sequence _sequence;

        public CameraAutoMove(CameraController cameraController, PosRot posRot) : base(cameraController)
        {
            _target = posRot;
        }

        public override void Enter()
        {
            base.Enter();

            MoveTo();
        }

        public override void Exit()
        {
            // A DOTween Kill without completion does not fire onComplete, so OnAutoMoveEnd is not
            // called for an interrupted glide.
            _sequence?.Kill();
        }

        private void MoveTo()
        {
            _sequence = DOTween.Sequence();

            var posT = _cameraController.viewport.DOMove(_target.pos, 1f);
            var rotT = _cameraController.viewport.DORotateQuaternion(_target.rot, 1f);

            _sequence.Append(posT);
            // Join starts the rotation at the same time as the move, so position and rotation
            // finish together.
            _sequence.Join(rotT);

            _sequence.SetAutoKill();

            _sequence.onComplete += _cameraController.OnAutoMoveEnd;

            _sequence.Play();
        }
    }
}
