/*
 * Camera state that flies the camera through a list of points, using a Cinemachine smooth path
 * driven by a dolly cart. Enter builds the path from the viewport's position, the points and one
 * extra point past the last, widens the field of view, and starts the cart at zero speed. Update
 * raises the speed up to the cart's configured speed. Once the cart passes the last given point,
 * Update eases the speed and field of view back and switches to free moving. Exit disables the
 * path and cart and restores the speed and field of view. Static events report start, with the
 * points, and end.
 */
using Cinemachine;
using DG.Tweening;
using System;
using UnityEngine;

namespace Universe.States
{
    public class CameraMoveTroughTunnel : CameraState
    {
        private Vector3[] _path;

        private float _maxSpeed;
        private float _originalFieldOfView;
        private Sequence _endMovingSequence;

        public static event Action<Vector3[]> OnStart;
        public static event Action OnEnd;

        public CameraMoveTroughTunnel(CameraController cameraController, Vector3[] path) : base(cameraController)
        {
            _path = path;
        }

        public override void Enter()
        {
            base.Enter();

            // Drops the cached path lengths, because the waypoints are about to be replaced.
            _cameraController.cinemachineSmoothPath.InvalidateDistanceCache();
            // One slot for the start, one per given point and one extension point; a path of 3
            // points gives 5 waypoints.
            _cameraController.cinemachineSmoothPath.m_Waypoints = new CinemachineSmoothPath.Waypoint[_path.Length + 2];

            // Starting at the viewport position lets the cart begin where the camera already is.
            _cameraController.cinemachineSmoothPath.m_Waypoints[0].position = _cameraController.viewport.position;

            for (int i = 0; i < _path.Length; i++)
            {
                _cameraController.cinemachineSmoothPath.m_Waypoints[i + 1].position = _path[i];
            }

            // Extends the last segment by 30 units along its direction, which gives the cart room
            // to slow down. For example, start (0,0,0) and a single point (0,0,10) give an end
            // point of (0,0,40). This needs at least one given point. If the last two points
            // coincide, normalized is zero and the end point repeats the last one.
            _cameraController.cinemachineSmoothPath.m_Waypoints[_cameraController.cinemachineSmoothPath.m_Waypoints.Length - 1].position = _cameraController.cinemachineSmoothPath.m_Waypoints[_cameraController.cinemachineSmoothPath.m_Waypoints.Length - 2].position +
                (_cameraController.cinemachineSmoothPath.m_Waypoints[_cameraController.cinemachineSmoothPath.m_Waypoints.Length - 2].position - _cameraController.cinemachineSmoothPath.m_Waypoints[_cameraController.cinemachineSmoothPath.m_Waypoints.Length - 3].position).normalized * 30;

            _cameraController.cinemachineSmoothPath.enabled = true;
            _cameraController.cinemachineDollyCart.enabled = true;

            _cameraController.camera.DOFieldOfView(120, 1).Play();

            // The cart's configured speed becomes the cap for the ramp-up, and the cart starts
            // from rest.
            _maxSpeed = _cameraController.cinemachineDollyCart.m_Speed;
            _cameraController.cinemachineDollyCart.m_Speed = 0;

            // Both the end sequence and Exit restore the camera to this field of view.
            _originalFieldOfView = _cameraController.camera.fieldOfView;

            OnStart?.Invoke(_path);
        }

        public override void Update()
        {
            base.Update();

            // Treats the cart position as a waypoint index: Length - 2 is the last given point, so
            // with 5 waypoints the stop starts at position 3.
            if (_cameraController.cinemachineDollyCart.m_Position >= _cameraController.cinemachineSmoothPath.m_Waypoints.Length - 2)
            {
                // The null check builds the stop sequence only once, instead of on every frame
                // past the threshold.
                if (_endMovingSequence == null)
                {
                    // Used as the tween duration of 1 second, not as a speed.
                    float speed = 1;
                    _endMovingSequence = DOTween.Sequence();
                    _endMovingSequence.Append(DOTween.To(() => _cameraController.cinemachineDollyCart.m_Speed, x => _cameraController.cinemachineDollyCart.m_Speed = x, 0, speed))
                        .Join(_cameraController.camera.DOFieldOfView(_originalFieldOfView, speed))
                        .OnComplete(() =>
                        {
                            _cameraController.SetFreeMoving();
                        })
                        .Play();
                }
            }
            else
            {
                // Speed rises by 1 per second and is clamped to the cap; with a cap of 5 the cart
                // reaches full speed after 5 seconds.
                float speed = _cameraController.cinemachineDollyCart.m_Speed + Time.deltaTime;
                speed = Mathf.Clamp(speed, 0, _maxSpeed);
                _cameraController.cinemachineDollyCart.m_Speed = speed;
            }
        }

        public override void Exit()
        {
            _cameraController.cinemachineSmoothPath.enabled = false;
            _cameraController.cinemachineDollyCart.enabled = false;

            // Leaves a single default waypoint, so the old tunnel path is not kept.
            _cameraController.cinemachineSmoothPath.m_Waypoints = new CinemachineSmoothPath.Waypoint[1];
            _cameraController.cinemachineDollyCart.m_Position = 0;
            // Restores the configured speed that Enter had set to zero.
            _cameraController.cinemachineDollyCart.m_Speed = _maxSpeed;

            _cameraController.camera.fieldOfView = _originalFieldOfView;

            // Stops a stop sequence that is still running, so its completion cannot switch state
            // after this exit.
            _endMovingSequence?.Kill();

            OnEnd?.Invoke();
        }
    }
}
