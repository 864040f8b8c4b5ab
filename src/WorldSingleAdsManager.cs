/*
 * Shows special ads on pooled world media objects scattered at random around the world origin and
 * cycles them about once a minute. Each cycle counts down the duration of every active ad, shrinks
 * expired ones and returns them to the pool, then requests new ads using the pool capacity and the
 * current active count. A mode change blocks creation and camera-facing; unblocking restores both,
 * along with the saved positions, after 60 seconds. Media transport activation lines the active
 * children up in a rising row, with the chosen media placed last.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WorldSingleAdsManager : MonoBehaviour
{
    [SerializeField] private MonoPooler<WorldSingleMediaObjectController> _medasPooler;
    [SerializeField] private MinMax _startDistanceFromGalaxyCentre;

    [SerializeField] private float _scaleAnimDuration;
    [SerializeField] private Vector3 _scale;

    [SerializeField] private PosRot[] _lineUpTransforms;

    /// <summary>
    /// Positions of active media saved before the first line-up, restored by WaitAndResetPositions.
    /// </summary>
    private readonly List<(Transform, Vector3)> _lastPoses = new List<(Transform, Vector3)>(10);

    public IEnumerable Medias => _medasPooler.GetAllInstances();

    // Event Vars
    private bool _allowCreating = true;
    /// <summary>
    /// The running reset coroutine, stopped if a new line-up begins.
    /// </summary>
    private Coroutine _waitAndResetPositions;

    private void Start()
    {
        InitializeMedias(_medasPooler.Capacity, _medasPooler.GetActiveInstances().Count());
        StartCoroutine(CheckByTimeStep());
    }
    private void OnEnable()
    {
        IGameMode.OnModeChanged += BlockNewMediasCreating;

        MediaTransportActivator.OnActivated += LineUpMediaObjects;
    }
    private void OnDisable()
    {
        IGameMode.OnModeChanged -= BlockNewMediasCreating;

        MediaTransportActivator.OnActivated -= LineUpMediaObjects;
    }
    private IEnumerator CheckByTimeStep()
    {
        while (true)
        {
            // The two waits add up to 60 seconds per cycle: expiry starts early enough for the
            // shrink animations to finish before the refill.
            yield return new WaitForSeconds(59.9f - _scaleAnimDuration);

            foreach (var media in _medasPooler.GetActiveInstances())
            {
                // Assumes every active media holds SpecialAdAndOwnerData; duration drops by one
                // each cycle, so it counts roughly in minutes.
                var data = media.AdAndOwnerData as Data.SpecialAdAndOwnerData;
                data.duration--;
                // Expiry is held back while creation is blocked, but durations still count down.
                if (_allowCreating && data.duration < 0)
                {
                    DisableMedia(media);
                }
            }

            yield return new WaitForSeconds(_scaleAnimDuration + 0.1f);

            if (_allowCreating)
            {
                if (_medasPooler.Capacity > 0)
                {
                    InitializeMedias(_medasPooler.Capacity, _medasPooler.GetActiveInstances().Count());
                }
            }
        }
    }
    private void InitializeMedias(int count, int activeAdsCount)
    {
        RequestManager.GetSpecialAds(count, activeAdsCount, (specialAdAndOwnerDatas) =>
        {
            // Never initialises more ads than the pool holds, even if more are returned.
            var min = Mathf.Min(specialAdAndOwnerDatas.Count, _medasPooler.Capacity);
            for (int i = 0; i < min; i++)
            {
                InitializeMedia(specialAdAndOwnerDatas[i]);
            }
        }, null);
    }
    private void InitializeMedia(Data.SpecialAdAndOwnerData specialAdAndOwnerData)
    {
        var media = _medasPooler.Get();

        // When IsClear is true, the object grows from zero scale; otherwise it shrinks and then
        // grows again. In both cases the position changes at once.
        if (media.IsClear)
        {
            SetPositionAndRotation(media.transform);

            media.transform.localScale = Vector3.zero;
            media.transform.DOScale(_scale, _scaleAnimDuration).Play();
        }
        else
        {
            SetPositionAndRotation(media.transform);

            media.transform.DOScale(Vector3.zero, _scaleAnimDuration).OnComplete(() =>
            {
                media.transform.DOScale(_scale, _scaleAnimDuration).Play();
            }).Play();
        }

        // Initialisation runs right away, before any scale animation finishes.
        media.Initialize(specialAdAndOwnerData);
    }
    private void DisableMedia(WorldSingleMediaObjectController media)
    {
        // The media is cleared and returned to the pool only after it has shrunk.
        media.transform.DOScale(Vector3.zero, _scaleAnimDuration).Play().onComplete += () =>
        {
            media.ClearAndReset();
            _medasPooler.Return(media);
        };
    }

    private void SetPositionAndRotation(Transform tf)
    {
        // Random point on a spherical shell around the world origin, between the min and max
        // distance.
        var position = UnityEngine.Random.onUnitSphere * UnityEngine.Random.Range(_startDistanceFromGalaxyCentre.min, _startDistanceFromGalaxyCentre.max);
        tf.position = position;
    }

    private void BlockNewMediasCreating(bool block)
    {
        if (block)
        {
            // Each child needs LookToCamOnBecameVisible; without it, GetComponent returns null and
            // this line throws.
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).GetComponent<LookToCamOnBecameVisible>().enabled = false;
            }

            _allowCreating = false;
        }
        else
        {
            // Unblocking takes effect only after WaitAndResetPositions waits 60 seconds.
            _waitAndResetPositions = StartCoroutine(WaitAndResetPositions());
            Debug.Log("Started");
        }
    }
    private IEnumerator WaitAndResetPositions()
    {
        yield return new WaitForSeconds(60);

        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).GetComponent<LookToCamOnBecameVisible>().enabled = true;
        }

        _allowCreating = true;

        // Restores only the positions captured at the first line-up, not the rotations set there.
        foreach (var lastPos in _lastPoses)
        {
            lastPos.Item1.position = lastPos.Item2;
        }

        // Clearing the list lets the next line-up capture fresh positions.
        _lastPoses.Clear();
        Debug.Log("Reseted");
    }
    private void LineUpMediaObjects(Transform activeMedia)
    {
        // Cancels a pending reset so that it cannot move media back after this line-up.
        if (_waitAndResetPositions != null)
        {
            StopCoroutine(_waitAndResetPositions);
            Debug.Log("Stoped");
        }

        // Positions are captured only when none are saved, so repeated line-ups keep the original
        // layout to return to.
        if (_lastPoses.Count == 0)
        {
            foreach (var media in _medasPooler.GetActiveInstances())
            {
                _lastPoses.Add((media.transform, media.transform.position));
            }
        }

        // The active media must have a Renderer, because its depth sets the spacing between slots.
        var activeMediaSize = activeMedia.GetComponent<Renderer>().bounds.size;

        var maxX = 170f;
        var maxY = 170f;
        var x = 0f;
        var y = 87f;
        var z = -200f;

        // Each other active child goes one slot higher and further back: y rises by 170, and z
        // falls by the active media's depth plus a gap that shrinks by 10 per child. Example: with
        // depth 20, children land at z -200, -390 and -570.
        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            if (child != activeMedia && child.gameObject.activeSelf)
            {
                child.position = new Vector3(x, y, z);
                child.localEulerAngles = new Vector3(-90, -180, 0);
                child.Rotate(Vector3.up, UnityEngine.Random.Range(-30, 30));
                y += maxY;
                z -= (activeMediaSize.z + maxX);
                maxX -= 10;
            }
        }
        // The active media takes the slot after all the others, at the top of the row.
        activeMedia.position = new Vector3(x, y, z);
        activeMedia.localEulerAngles = new Vector3(-90, -180, 0);
        activeMedia.Rotate(Vector3.up, UnityEngine.Random.Range(-30, 30));
    }
}
