/*
 * A planet controller that raises a static event when clicked, fades an outline material between
 * two HDR colors as the look switches inside or outside, and each frame turns the local positions
 * listed in _testList around their parent.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Pool;

public class EarthController : PlanetController
{
    public static event Action<EarthController> OnClicked;
    [SerializeField] private int count;
    [SerializeField] private RingData[] data;

    [Header("Rendering")]
    [SerializeField] private Material _outlineMaterial;
    [SerializeField][ColorUsage(true, true)] private Color _outsideLookColor;
    [SerializeField][ColorUsage(true, true)] private Color _insideLookColor;
    private HashSet<MediaPart> _medias = new();
    private List<(Transform transform, Quaternion finalRot, float speed)> _testList = new();
    protected override void Start()
    {
        base.Start();
    }
    public void SetRingContent(MediaContent[] medias)
    {

    }
    protected override void Update()
    {
        base.Update();
        // Each target is recomputed from the current position, so an entry keeps turning at up to
        // speed radians per second rather than settling; the zero magnitude change keeps its
        // radius fixed.
        foreach (var (transform, finalRot, speed) in _testList)
        {
            var maxStep = speed * Time.deltaTime;
            var rotation = Vector3.RotateTowards(
                transform.localPosition,
                finalRot * transform.localPosition,
                maxStep,
                0);
            transform.localPosition = rotation;
        }
    }
    public override void OnClick()
    {
        OnClicked?.Invoke(this);
    }
    #region material changer
    protected override void InsideLook(Collider collider)
    {
        // DOColor changes the material itself over one second, so every renderer using it changes
        // too.
        _outlineMaterial.DOColor(_insideLookColor, 1).Play();
    }
    protected override void OutsideLook(Collider collider)
    {
        _outlineMaterial.DOColor(_outsideLookColor, 1).Play();
    }
    #endregion
}

[Serializable]
public class RingData
{
    public float angle;
    public float count;
}
