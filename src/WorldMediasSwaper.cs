/*
 * Drives a swipe-controlled drift of pooled world media objects across the camera view. While the
 * sticks-activity event has switched the mode on and nothing is held, Animate runs every frame. It
 * moves each active media that is near the view along the swipe direction, and reflects a media
 * off the frustum edge when a fast swipe pushes it outward. It disables media that drift past the
 * margin and respawns inactive ones on the rim opposite the swipe, at a rate tied to swipe speed.
 * Drag input sets the direction, which then decays, and swipe and trail visual effects follow the
 * pointer and the media.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Zenject;
using DG.Tweening;
using UnityEngine.VFX;
using UniRx;
public class WorldMediasSwaper : MonoBehaviour
{
    /// <summary>
    /// Raised with true when swipe mode starts and with false when it stops.
    /// </summary>
    public static event Action<bool> OnMediasSwapingActivated;


    [SerializeField] private Transform _mediasTransform;
    [SerializeField] private Transform _mediasDefaultParent;

    /// <summary>
    /// Starting swipe vector in camera right/up units, restored each time the mode is enabled.
    /// </summary>
    [SerializeField] private Vector2 _defaultDirection = new Vector2(0.5f, -1);
    /// <summary>
    /// Travel distance between spawns; SetDelta divides it by the current swipe magnitude to get
    /// the spawn interval.
    /// </summary>
    [SerializeField] private float _deltaDisatnace = 5;
    [SerializeField] private float _speed = 6;
    /// <summary>
    /// Fraction of a vector removed each frame while its magnitude exceeds 1; it applies to the
    /// swipe direction and to each bounce vector.
    /// </summary>
    [SerializeField] private float _slowDownSpeed = 0.002f;
    /// <summary>
    /// Distance range in front of the camera at which new media are placed.
    /// </summary>
    [SerializeField] private MinMax _depth = new MinMax(40, 100);
    /// <summary>
    /// Bounds for the magnitude of a direction derived from a drag.
    /// </summary>
    [SerializeField] private MinMax _directionClamp = new MinMax(0.2f, 10);

    [Header("Swaping VFX")]
    [SerializeField] private Transform _swipeVFXParent;
    [SerializeField] private Transform _trailVFXParent;
    [SerializeField] private VisualEffect[] _trailVFXes;
    /// <summary>
    /// Ring of swipe effects built from the children of _swipeVFXParent; each new contact reuses
    /// the oldest one.
    /// </summary>
    private Queue<VisualEffect> _visualEffects = new Queue<VisualEffect>();

    /// <summary>
    /// Distance along the pointer ray at which the current swipe effect is placed.
    /// </summary>
    [SerializeField] private float _visualEffectDepth = 101;

    /// <summary>
    /// Seconds between spawns, recomputed on every animated frame.
    /// </summary>
    private float _delta;
    private Vector2 _direction;
    private List<MediaData> _medias;
    private bool _isAnimationActive;
    private bool _isHolded;
    private bool _isCameraRiding;
    /// <summary>
    /// Seconds since the last spawn; a new spawn needs this to exceed _delta.
    /// </summary>
    private float _lastInitializedMediaTime;
    /// <summary>
    /// Number of media moved in the previous frame, used to cap spawning.
    /// </summary>
    private int _activeMediasCount;

    private VisualEffect _currentSwipeVFX;
    /// <summary>
    /// Direction at the end of the last animated frame, compared with the current one to detect a
    /// new swipe.
    /// </summary>
    private Vector2 _lastSwipeDir;

    private void Awake()
    {
        // Animate runs once per frame only while swipe mode is on and not held; the subscription
        // is disposed together with this object.
        Observable.EveryUpdate()
            .Where(_ => _isAnimationActive && !_isHolded)
            .Subscribe(_ => Animate())
            .AddTo(this);

        InitializeVisualEffects();
    }

    private void Start()
    {
        // Builds one MediaData per pooled instance; Animate walks this fixed list rather than the
        // pool itself.
        _medias = new List<MediaData>(WorldMediaObjectsPooler.Instance.AllInstances.Count);
        foreach (var item in WorldMediaObjectsPooler.Instance.AllInstances)
        {
            _medias.Add(new MediaData(item));
        }
    }

    private void OnEnable()
    {
        SticksManager.OnSticksActivityChanged += OnMediasAnimationActivityChanged;
        InputManager.OnDraged += SetDirection;
        InputManager.OnHolded += OnHolded;
        InputManager.OnContactInteracted += OnContactInteracted;

        CameraController.OnRideActiveChanged += OnCameraRideActivityChanged;
    }
    private void OnDisable()
    {
        SticksManager.OnSticksActivityChanged -= OnMediasAnimationActivityChanged;
        InputManager.OnDraged -= SetDirection;
        InputManager.OnHolded -= OnHolded;
        InputManager.OnContactInteracted -= OnContactInteracted;

        CameraController.OnRideActiveChanged -= OnCameraRideActivityChanged;
    }
    private void OnHolded()
    {
        // Freezes animation until a non-zero drag or re-enabling the mode clears the flag.
        _isHolded = true;
    }
    private void SlowDown()
    {
        // Decay runs only while the magnitude is above 1, so a fast swipe eases back to roughly
        // unit speed. Example: with 0.002, a magnitude of 10 becomes 9.98 after one frame.
        if (_direction.magnitude > 1)
        {
            _direction -= _slowDownSpeed * _direction;
        }
    }
    private void SlowDown(MediaData mediaData)
    {
        if (mediaData.bounceVectorMagnitude > 1)
        {
            // The vector and its stored magnitude shrink by the same fraction;
            // SlowDownBounceVector skips the setter, so the magnitude has to be updated by hand
            // here.
            mediaData.SlowDownBounceVector(mediaData.BounceVector - _slowDownSpeed * mediaData.BounceVector);
            mediaData.bounceVectorMagnitude -= _slowDownSpeed * mediaData.bounceVectorMagnitude;
        }
    }

    /// <summary>
    /// A true value turns swipe mode off, and a false value turns it on.
    /// </summary>
    private void OnMediasAnimationActivityChanged(bool reveredValue)
    {
        if (reveredValue)
        {
            DisableMediasAnimation();
        }
        else
        {
            EnableMediasAnimation();
        }
    }

    private void OnCameraRideActivityChanged(bool value)
    {
        _isCameraRiding = value;

        // Media follow the camera during a ride only while swipe mode is on, and ending a ride
        // always reparents them back.
        if (_isCameraRiding)
        {
            if (_isAnimationActive)
            {
                SetMediasParentCamera();
            }
        }
        else
        {
            SetMediasParentDefault();
        }
    }

    private void EnableMediasAnimation()
    {
        // Sets the shared runtime flag and the local flag together.
        RuntimeData.IsMediasSwapingAnimationActive = _isAnimationActive = true;

        if (_isCameraRiding)
        {
            SetMediasParentCamera();
        }

        // Resets the spawn timer, so the first spawn waits a full interval.
        _lastInitializedMediaTime = 0;

        WorldManager.Instance.FeedSwapingModeSetActive(true);

        ActivateVisualEffects();

        // Both are set to the same value so the first frame is not treated as a new swipe.
        _direction = _defaultDirection;
        _lastSwipeDir = _defaultDirection;
        _isHolded = false;

        OnMediasSwapingActivated?.Invoke(true);
    }
    private void DisableMediasAnimation()
    {
        RuntimeData.IsMediasSwapingAnimationActive = _isAnimationActive = false;

        SetMediasParentDefault();

        WorldManager.Instance.FeedSwapingModeSetActive(false);

        DeactivateVisualEffects();

        OnMediasSwapingActivated?.Invoke(false);
    }

    private void SetDirection(Vector2 direction)
    {
        // Ignored when swipe mode is off or raycasts are disabled.
        if (_isAnimationActive == false || RuntimeData.RaycastEnabled == false)
        {
            return;
        }

        // The swipe effect follows the pointer even when the drag delta is zero.
        SetVFXPosition();

        if (direction == Vector2.zero)
        {
            return;
        }

        // Example: a drag delta of (30, 40) scales to (6, 8) with magnitude 10, which the default
        // clamp of 0.2 to 10 keeps; (60, 80) scales to magnitude 20 and is cut back to (6, 8).
        direction *= 0.2f;
        float directionMagnitudeClamped = _directionClamp.Clamp(direction.magnitude);
        _direction = direction.normalized * directionMagnitudeClamped;

        _isHolded = false;
    }
    private void SetDelta()
    {
        // Faster swipes spawn more often. Example: with the default 5 and a direction magnitude of
        // 10, a media spawns at most every 0.5 seconds.
        _delta = _deltaDisatnace / _direction.magnitude;
    }

    private void SetMediasParentDefault()
    {
        _mediasTransform.SetParent(_mediasDefaultParent);
    }
    private void SetMediasParentCamera()
    {
        _mediasTransform.SetParent(Camera.main.transform);
    }

    private void Animate()
    {
        SetDelta();


        // Spawning is capped by the previous frame's count, while Move rebuilds the count during
        // this pass.
        int tempActiveMediasCount = _activeMediasCount;
        _activeMediasCount = 0;

        // Half the vertical field of view, in radians, used for frustum-size calculations.
        var halfFOV = (Camera.main.fieldOfView * 0.5f) * Mathf.Deg2Rad;
        var camPosition = Camera.main.transform.position;
        var camForward = Camera.main.transform.forward;
        // Any change of direction above 0.1 degrees counts as a new swipe and cancels bounces in
        // Move; decay changes only the magnitude, so decay alone never triggers this.
        bool isNewSwiped = Vector2.Angle(_direction, _lastSwipeDir) > 0.1f;

        foreach (var item in _medias)
        {
            if (item.mediaController.gameObject.activeSelf)
            {
                var offset = item.mediaController.transform.position - camPosition;
                // Only media in front of the camera are moved or turned; media behind it keep
                // their state.
                if (Vector3.Angle(offset, camForward) < 90)
                {
                    // Splits the camera-to-media offset along the camera axes; the forward part
                    // gives the depth of the frustum slice the media sits in.
                    var projOnCamForward = Vector3.Project(offset, Camera.main.transform.forward);
                    var projOnCamRight = Vector3.Project(offset, Camera.main.transform.right);
                    var projOnCamUp = Vector3.Project(offset, Camera.main.transform.up);

                    var planeCentre = camPosition + projOnCamForward;
                    var planeDistance = projOnCamForward.magnitude;
                    var xtoTarget = projOnCamRight.magnitude;
                    var yToTarget = projOnCamUp.magnitude;

                    var frustumSize = MyMath.GetMainCamFrustumSize(planeDistance, halfFOV);

                    var halfFrustumSize = frustumSize * 0.5f;
                    // A 10-unit band around the frustum in which media still move but count as
                    // outside, so they can bounce back instead of being dropped.
                    var xGap = 10;
                    var yGap = 10;

                    if (xtoTarget <= halfFrustumSize.x + xGap && yToTarget <= halfFrustumSize.y + yGap)
                    {
                        // Media inside the band but past the visible edge are flagged so that Move
                        // can bounce them.
                        var isOutFrustum = xtoTarget >= halfFrustumSize.x || yToTarget >= halfFrustumSize.y;
                        Move(item, frustumSize, planeCentre, projOnCamRight, projOnCamUp
                            , xtoTarget, yToTarget, isOutFrustum, isNewSwiped);
                    }
                    else
                    {
                        // Past the band the media is disabled and waits to be respawned.
                        MoveOut(item);
                    }

                    // Turns each media in front of the camera to face it.
                    item.mediaController.transform.LookAt(Camera.main.transform.position, Camera.main.transform.up);
                }
            }
            else if (_lastInitializedMediaTime > _delta && tempActiveMediasCount < 10)
            {
                // At most one inactive media spawns per frame because the timer resets, and none
                // spawn if ten or more were moving in the previous frame.
                var initPosition = GetInitPosition();

                MediaManager.Instance.BuildForAnimation(item.mediaController, initPosition);
                // Clears any bounce left over from before the media was disabled.
                item.BounceVector = null;

                _lastInitializedMediaTime = 0;

                ActivateTrailVFX(item.mediaController.gameObject);
            }
        }

        _lastSwipeDir = _direction;
        // Time is added after the loop, so after a spawn the next one needs the full interval to
        // pass.
        _lastInitializedMediaTime += Time.deltaTime;

        SlowDown();
    }
    private void Move(MediaData media, Vector2 frustumSize, Vector3 planeCentre,
        Vector2 projX, Vector2 projY, float projXMagnitude, float projYMagnitude, bool isOutFrustum, bool isNewSwiped)
    {
        // Counts every media moved this frame, whether it is in the view or in the band.
        _activeMediasCount++;

        // A media moves along the swipe unless it is bouncing, and a new swipe cancels its bounce.
        if (media.BounceVector == null || isNewSwiped)
        {
            if (isNewSwiped) media.BounceVector = null;

            // Converts the 2D swipe into a world direction in the camera's right/up plane.
            var movDir = Camera.main.transform.right * _direction.x + Camera.main.transform.up * _direction.y;

            var movVector = _speed * Time.deltaTime * movDir;
            var nextPos = media.Pos + movVector;

            if (isOutFrustum)
            {
                // Compares distance from the slice centre before and after the step to tell
                // whether the media is heading outward.
                var distanceToCentre = MyMath.DistanceSquare(media.Pos, planeCentre);
                var nextDistanceToCentre = MyMath.DistanceSquare(nextPos, planeCentre);

                if (distanceToCentre < nextDistanceToCentre)
                {
                    // A fast swipe reflects the media, and the reflection takes effect from the
                    // next frame, so the media does not move on this one. Slower swipes lock the
                    // outward direction as the bounce vector, which carries the media beyond the
                    // band, where MoveOut drops it.
                    if (_direction.magnitude > 4)
                    {
                        media.BounceVector = GetBounceDirection(movDir, media.Pos, frustumSize, projXMagnitude, projYMagnitude);
                    }
                    else
                    {
                        media.BounceVector = movDir;
                        media.mediaController.transform.position = nextPos;
                    }
                }
                else
                {
                    media.mediaController.transform.position = nextPos;
                }
            }
            else
            {
                media.mediaController.transform.position = nextPos;
            }
        }
        else
        {
            // Bouncing media travel along their own vector, which decays apart from the swipe
            // direction.
            var moveVector = _speed * Time.deltaTime * media.BounceVector.Value;
            var nextPos = media.Pos + moveVector;
            media.mediaController.transform.position = nextPos;

            SlowDown(media);
        }
    }
    private void MoveOut(MediaData media)
    {
        media.mediaController.DisableWithoutSavingPosition();
        media.BounceVector = null;
        DeactivateTrailVFX(media.mediaController.gameObject);
    }

    private Vector3 GetBounceDirection(Vector3 movDir, Vector3 curPos, Vector2 frustumSize, float projXMagnitude, float projYMagnitude)
    {
        // Signed angle from the move direction to camera up, measured around camera forward.
        var angle = Vector3.SignedAngle(movDir, Camera.main.transform.up, Camera.main.transform.forward);
        Vector3 newDir;
        // If the media is nearer the left or right edge, it reflects across the right axis;
        // otherwise it reflects across the up axis.
        if (Mathf.Abs(projXMagnitude - frustumSize.x / 2) < Mathf.Abs(projYMagnitude - frustumSize.y / 2))
        {
            if (angle > 0 && angle <= 180)
            {
                newDir = Vector3.Reflect(movDir, -Camera.main.transform.right);
            }
            else
            {
                newDir = Vector3.Reflect(movDir, Camera.main.transform.right);
            }
        }
        else
        {
            if (angle > -90 && angle <= 90)
            {
                newDir = Vector3.Reflect(movDir, -Camera.main.transform.up);
            }
            else
            {
                newDir = Vector3.Reflect(movDir, Camera.main.transform.up);
            }
        }

        return newDir;
    }
    /// <summary>
    /// Picks a spawn point on the rim of an enlarged frustum slice, on the side opposite the swipe,
    /// so new media drift into view.
    /// </summary>
    private Vector3 GetInitPosition()
    {
        float distance;

        // The integer Range(1, 4) returns 1, 2 or 3, so one spawn in three lands in the far half
        // of the depth range. Example: with depth 40 to 100, that means 50 to 100, and the others
        // fall between 40 and 50.
        if (UnityEngine.Random.Range(1, 4) == 1)
        {
            distance = UnityEngine.Random.Range(_depth.max * 0.5f, _depth.max);
        }
        else
        {
            distance = UnityEngine.Random.Range(_depth.min, _depth.max * 0.5f);
        }

        CameraExtensions.FrustumSizeOnDistance(Camera.main, distance, out Vector2 frustumSize, out Vector3 planeCentre);
        // Adds 9 units on each side of the slice, which stays under the 10-unit band that Animate
        // allows beyond the frustum.
        frustumSize.x += 18;
        frustumSize.y += 18;

        Vector2 halfSize = frustumSize / 2;

        // The integer Range gives a spread from -10 to 9 degrees.
        var spreadAngle = UnityEngine.Random.Range(-10, 10);
        var pos = RotateVector2(-_direction, spreadAngle);

        float multiplier;

        // Scales the direction so it just reaches the rectangle rim, limited by whichever axis
        // hits its half size first. Example: half size (50, 30) and pos (-1, -1) give min(50, 30)
        // = 30, so the point is (-30, -30) on the bottom edge.
        if (pos.x == 0)
        {
            multiplier = halfSize.y / Mathf.Abs(pos.y);
        }
        else if (pos.y == 0)
        {
            multiplier = halfSize.x / Mathf.Abs(pos.x);
        }
        else
        {
            multiplier = Mathf.Min(halfSize.x / Mathf.Abs(pos.x), halfSize.y / Mathf.Abs(pos.y));
        }

        pos *= multiplier;
        var initPos = planeCentre + Camera.main.transform.right * pos.x + Camera.main.transform.up * pos.y;

        return initPos;
    }
    /// <summary>
    /// Positive angles rotate counter-clockwise.
    /// </summary>
    private Vector2 RotateVector2(Vector2 vector, float angleInDegrees)
    {
        float angleInRadians = angleInDegrees * Mathf.Deg2Rad;

        // Compute the sine and cosine of the angle
        float cos = Mathf.Cos(angleInRadians);
        float sin = Mathf.Sin(angleInRadians);

        // Perform the rotation
        float x = vector.x * cos - vector.y * sin;
        float y = vector.x * sin + vector.y * cos;

        return new Vector2(x, y);
    }

    private void InitializeVisualEffects()
    {
        // Every child of _swipeVFXParent must carry a VisualEffect, and each one joins the reuse
        // queue.
        for (int i = 0; i < _swipeVFXParent.childCount; i++)
        {
            var vfx = _swipeVFXParent.GetChild(i).GetComponent<VisualEffect>();
            _visualEffects.Enqueue(vfx);
        }
    }
    private void ActivateVisualEffects()
    {
        _swipeVFXParent.gameObject.SetActive(true);
        for (int i = 0; i < _trailVFXes.Count(); i++)
        {
            // Attaches trail i to the i-th child of _mediasTransform at local (0, 0, -1), hidden
            // until needed; there must be at least as many children as trails.
            _trailVFXes[i].transform.SetParent(_mediasTransform.GetChild(i));
            _trailVFXes[i].transform.localPosition = Vector3.back;
            _trailVFXes[i].gameObject.SetActive(false);
        }
    }
    private void DeactivateVisualEffects()
    {
        _swipeVFXParent.gameObject.SetActive(false);
        for (int i = 0; i < _trailVFXes.Count(); i++)
        {
            // Moves the trails back under _trailVFXParent so they stop following media.
            _trailVFXes[i].transform.SetParent(_trailVFXParent);
        }
    }
    private void ActivateTrailVFX(GameObject gObject)
    {
        // Searches inactive children as well, so a hidden trail can be found and shown.
        var vfx = gObject.GetComponentInChildren<VisualEffect>(true);
        if (vfx != null)
        {
            vfx.gameObject.SetActive(true);
        }
    }
    private void DeactivateTrailVFX(GameObject gObject)
    {
        var vfx = gObject.GetComponentInChildren<VisualEffect>(true);
        if (vfx != null)
        {
            vfx.gameObject.SetActive(false);
        }
    }
    private void OnContactInteracted(bool value)
    {
        if (value)
        {
            // The oldest swipe effect becomes current and is reset by deactivating it, then goes
            // to the back of the queue. SetVFXPosition relies on this having run at least once.
            _currentSwipeVFX = _visualEffects.Dequeue();
            _currentSwipeVFX.gameObject.SetActive(false);
            _visualEffects.Enqueue(_currentSwipeVFX);
        }
    }
    private void SetVFXPosition()
    {
        // Reads the pointer through the Input System and places the effect _visualEffectDepth
        // along the camera ray through that point.
        Vector2 tPos = UnityEngine.InputSystem.Pointer.current.position.ReadValue();
        Vector3 worldPos = Camera.main.transform.position + Camera.main.ScreenPointToRay(tPos).direction * _visualEffectDepth;
        _currentSwipeVFX.transform.position = worldPos;
        _currentSwipeVFX.gameObject.SetActive(true);
    }

    /// <summary>
    /// Per-media state: an optional bounce vector and the magnitude that decides when bounce decay
    /// stops.
    /// </summary>
    private class MediaData
    {
        public WorldMediaObjectController mediaController;

        private Vector3? _bounceVector;
        public Vector3 Pos => mediaController.transform.position;

        public float bounceVectorMagnitude;

        public Vector3? BounceVector
        {
            get => _bounceVector;
            // A non-null value records its length, while null leaves the old magnitude until the
            // next non-null assignment.
            set
            {
                if (value.HasValue)
                {
                    bounceVectorMagnitude = value.Value.magnitude;
                }
                _bounceVector = value;
            }
        }

        public MediaData(WorldMediaObjectController mediaController)
        {
            this.mediaController = mediaController;
        }
        /// <summary>
        /// Replaces the vector without touching bounceVectorMagnitude, so the caller must keep the
        /// two in step.
        /// </summary>
        public void SlowDownBounceVector(Vector3? value)
        {
            _bounceVector = value;
        }
    }
}
