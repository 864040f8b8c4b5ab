using System;
using UnityEngine;

namespace Universe.States
{
    /// <summary>
    /// Camera state base whose subclasses finish by calling EndState, which runs the callback
    /// passed at construction; a null callback does nothing.
    /// </summary>
    public class CameraStateSelfTerminating : CameraState
    {
        protected readonly Action _endCallback;

        public CameraStateSelfTerminating(CameraController cameraController, Action onStateEnd) : base(cameraController)
        {
            _endCallback = onStateEnd;
        }

        protected void EndState()
        {
            _endCallback?.Invoke();
        }
    }
}
