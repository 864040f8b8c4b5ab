/*
 * Lets the user pick an integer by dragging a rotating dial sideways. Pointer events record the
 * horizontal drag delta, and Update turns the dial by it, with decaying inertia after release,
 * inside limits worked out in Awake. Each time the dial passes a full step of _angle, a label
 * moves from one end of a linked list to the other and is renumbered, so a fixed set of labels
 * covers the whole range. The label nearest the bottom is highlighted, and Done passes its number
 * to the static OnTimeSeted callback.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.Device;
using UnityEngine.EventSystems;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

namespace UI
{
    public class CircularTimer : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler, IResetable
    {
        #region Fields
        [SerializeField]
        private GameObject _view;
        [SerializeField]
        private Button _acceptBtn;

        [SerializeField]
        private Button _cancelBtn;

        [SerializeField]
        private int _minNumber;

        [SerializeField]
        private int _maxNumber;

        [SerializeField]
        [Tooltip("The number when angle is 0")]
        private int _defaultNumber;

        /// <summary>
        /// Degrees between two neighbouring numbers; the limits, step counting and label placement
        /// all multiply or divide by it.
        /// </summary>
        [SerializeField]
        private float _angle;

        [SerializeField]
        private float _angleSpeed;

        [SerializeField]
        private float _slowdown;

        [SerializeField]
        private Transform _rotatingObject;

        [SerializeField]
        private TextMeshProUGUI _selectedNumberText;

        [SerializeField]
        private List<CircularTimerNumber> _numbers;

        [SerializeField]
        private AudioSource _audioSourcePrefab;

        private LinkedList<CircularTimerNumber> _numbersLL;
        private CircularTimerNumber _selectedNumber;
        /// <summary>
        /// Bottom direction of the dial at the last whole step; rotation since then is measured
        /// from it.
        /// </summary>
        private Vector2 _lastKeyDirction;

        private float _minAngle;
        private float _maxAngle;
        /// <summary>
        /// Total rotation applied so far; 0 stands for _defaultNumber, and it is kept between
        /// _minAngle and _maxAngle.
        /// </summary>
        private float _fullAngle;

        private bool _isDraging;
        private float _dragDeltaX;

        /// <summary>
        /// Static, so every dial shares it; callers assign it before opening the view, and Done
        /// invokes it if it is set.
        /// </summary>
        public static Action<int> OnTimeSeted;
        #endregion

        #region Methods
        public int GetNumber()
        {
            return int.Parse(_selectedNumberText.text);
        }

        private void Awake()
        {
            // Negative turning moves toward _maxNumber and positive turning toward _minNumber.
            // Example: min 1, max 30, default 1 and _angle 10 give _minAngle -290 and _maxAngle 0,
            // so the dial can turn 29 steps one way and none the other.
            _minAngle = (_maxNumber - _defaultNumber) * -_angle;
            _maxAngle = (_defaultNumber - _minNumber) * _angle;

            if (_acceptBtn != null)
            {
                _acceptBtn.onClick.AddListener(Done);
            }

            if (_cancelBtn != null)
            {
                _cancelBtn.onClick.AddListener(Cancel);
            }
        }

        private void Start()
        {
            // The list copies _numbers in serialized order, which has to match the labels' order
            // around the dial; the key direction starts at down, the bottom of an unrotated dial.
            _numbersLL = new LinkedList<CircularTimerNumber>(_numbers);
            _lastKeyDirction = Vector2.down;

            CheckSelectedNumber();
        }

        private void Update()
        {
            // Room left in each direction; clamping the turn to it keeps _fullAngle inside its
            // limits. Example: with _fullAngle -280 and _minAngle -290, the turn can go no lower
            // than -10.
            float minAngleToTurn = -(_fullAngle - _minAngle);
            float maxAngleToTurn = _maxAngle - _fullAngle;
            float turnAngle = 0;

            if (_dragDeltaX != 0)
            {
                if (_isDraging)
                {
                    turnAngle = _angleSpeed * _dragDeltaX * Time.deltaTime;
                }
                else
                {
                    // After release the last delta acts as a speed. It is capped at 40 either way
                    // and eased toward zero at a rate set by _slowdown, so the dial coasts and
                    // stops.
                    _dragDeltaX = Mathf.Clamp(_dragDeltaX, -40, 40);
                    _dragDeltaX = Mathf.Lerp(_dragDeltaX, 0, Time.deltaTime * _slowdown);
                    turnAngle = _angleSpeed * _dragDeltaX * Time.deltaTime;
                }
            }

            CheckNumbersMoving();
            CheckSelectedNumber();

            turnAngle = Mathf.Clamp(turnAngle, minAngleToTurn, maxAngleToTurn);
            _rotatingObject.Rotate(_rotatingObject.forward, turnAngle);
            _fullAngle += turnAngle;
        }

        private void LateUpdate()
        {
            // Clears the delta after each dragging frame, so a frame with no OnDrag event does not
            // turn the dial again.
            if (_isDraging)
            {
                _dragDeltaX = 0;
            }
        }

        public void Done()
        {
            _view.SetActive(false);
            OnTimeSeted?.Invoke(GetNumber());
        }

        public void Cancel()
        {
            _view.SetActive(false);
        }

        private void RotateToKeyAngle()
        {
            int currentAngle = (int)(_rotatingObject.localEulerAngles.z / _angle);
        }

        private float GetClosestKeyAngle(float rotation)
        {
            // Truncates toward zero to a whole step and adds one step while dragging right.
            // Example: rotation 25 and _angle 10 give 20, or 30 when _dragDeltaX is positive.
            float closestAngle = (int)(rotation / _angle) * _angle;

            if (_dragDeltaX > 0)
            {
                closestAngle += _angle;
            }

            return closestAngle;
        }

        private void CheckNumbersMoving()
        {
            // Counts the whole steps passed since the last key direction and advances that
            // direction by only those steps, so the remainder carries over. Example: _angle 10 and
            // a measured 25 degrees give count 2, two labels moved and a 20 degree advance,
            // leaving 5.
            float angle = Vector2.SignedAngle(_lastKeyDirction, -_rotatingObject.up);
            int count = (int)Mathf.Abs(angle / _angle);

            if (count > 0)
            {
                if (angle > 0)
                {
                    MoveLeft(count);
                }
                else
                {
                    MoveRight(count);
                }

                float angleToRotate = count * _angle * (angle < 0 ? -1 : 1);
                Quaternion rotation = Quaternion.Euler(0, 0, angleToRotate);
                _lastKeyDirction = rotation * _lastKeyDirction;
            }
        }

        private void CheckSelectedNumber()
        {
            CircularTimerNumber number = null;
            // Only a label whose GetAngle is under 90 can win; if none does, the previous
            // selection stays.
            float angleMin = 90f;
            foreach (var item in _numbers)
            {
                var angle = item.GetAngle();
                if (angle < angleMin)
                {
                    number = item;
                    angleMin = angle;
                }
            }

            if (number != null)
            {
                if (_selectedNumber != null)
                {
                    _selectedNumber.MakeStandard();
                }

                _selectedNumber = number;
                number.MakeSelected();
                string selectedNumberText = _selectedNumber.GetNumber();

                // The sound plays only when the shown number changes; each play spawns a copy of
                // the prefab and destroys it after the clip's length.
                if (selectedNumberText != _selectedNumberText.text)
                {
                    _selectedNumberText.text = selectedNumberText;
                    Destroy(Instantiate(_audioSourcePrefab.gameObject), _audioSourcePrefab.clip.length);
                }
            }
        }

        private void MoveLeft(int count)
        {
            // Each step takes the last label and puts it before the first, one number lower and
            // one step further round. Example: a first label reading 5 at z 30 with _angle 10
            // makes the recycled label read 4 at z 20.
            int i = 0;
            while (i++ < count)
            {
                int num = int.Parse(_numbersLL.First.Value.GetNumber());
                num--;
                Vector3 angles = _numbersLL.First.Value.transform.localEulerAngles;
                angles.z -= _angle;

                var number = _numbersLL.Last.Value;
                _numbersLL.RemoveLast();
                _numbersLL.AddFirst(number);
                number.transform.localEulerAngles = angles;
                number.SetNumber(num.ToString());
            }
        }

        private void MoveRight(int count)
        {
            // Mirror of MoveLeft: the first label moves behind the last, one number higher and one
            // step further round.
            int i = 0;
            while (i++ < count)
            {
                int num = int.Parse(_numbersLL.Last.Value.GetNumber());
                num++;
                Vector3 angles = _numbersLL.Last.Value.transform.localEulerAngles;
                angles.z += _angle;

                var number = _numbersLL.First.Value;
                _numbersLL.RemoveFirst();
                _numbersLL.AddLast(number);
                number.transform.localEulerAngles = angles;
                number.SetNumber(num.ToString());
            }
        }

        public void Reset()
        {
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _isDraging = true;
        }

        public void OnDrag(PointerEventData eventData)
        {
            _dragDeltaX = eventData.delta.x;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // The delta of the release event is kept as the starting speed for coasting in Update.
            _dragDeltaX = eventData.delta.x;
            _isDraging = false;

        }

        #endregion
    }
}
