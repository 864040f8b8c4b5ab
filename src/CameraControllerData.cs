using System;
using UnityEngine;

/// <summary>
/// How the camera moves in its states: free flight speeds, the pivoted view's distance, zoom and
/// turn, and the idle ride's spin. Speeds are per second, angles in degrees, distances in world
/// units.
/// </summary>
[Serializable]
public class CameraControllerData
{
    [Header("Free moving")]
    [SerializeField] private float _moveMaxSpeed = 20f;
    [SerializeField] private float _moveAccelerationPeriod = 1f;
    [SerializeField] private float _lookSpeed = 60f;

    [Header("Pivoted")]
    [SerializeField] private float _pivotedDefaultDistance = 2.5f;
    [SerializeField] private float _pivotedZoomSpeed = 2f;
    [SerializeField] private float _pivotedMaxZoom = 6f;
    [SerializeField] private float _pivotedMinZoom = 1f;
    [SerializeField] private float _pivotedRotationSpeed = 60f;

    [Header("Ride")]
    [SerializeField] private float _startRotatingSpeed = 3f;

    public float MoveMaxSpeed => _moveMaxSpeed;
    public float MoveAccelerationPeriod => _moveAccelerationPeriod;
    public float LookSpeed => _lookSpeed;
    public float PivotedDefaultDistance => _pivotedDefaultDistance;
    public float PivotedZoomSpeed => _pivotedZoomSpeed;
    public float PivotedMaxZoom => _pivotedMaxZoom;
    public float PivotedMinZoom => _pivotedMinZoom;
    public float PivotedRotationSpeed => _pivotedRotationSpeed;
    public float StartRotatingSpeed => _startRotatingSpeed;
}
