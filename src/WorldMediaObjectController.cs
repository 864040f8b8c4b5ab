/*
 * Extends the media panel for ad albums. It shows the album's first media, toggles an ad label,
 * and reports a view when a panel owned by another profile becomes visible. Each frame it hides
 * itself and raises OnInvisibled once the camera is farther away than a settings distance,
 * compared as squares. After sizing, it chooses a plain or a smooth mesh by aspect ratio and sets
 * the edge and content materials in an order that depends on that mesh. ClearAndReset restores the
 * smooth mesh with the loading material.
 */
using Data;
using System;
using UnityEngine;

public class WorldMediaObjectController : WorldMedia
{
    [SerializeField] private Mesh _squareMesh;
    [SerializeField] private Mesh _squareSmoothMesh;
    [SerializeField] private Material _edgeMaterial;
    [SerializeField] private Transform _adText;

    public AdAndOwnerData AdAndOwnerData => _adAndOwnerData;
    public AdAndOwnerData _adAndOwnerData;
    /// <summary>
    /// Shared by all instances and filled by the first Awake, so the per-frame check needs no
    /// square root.
    /// </summary>
    static float _starToImageTransformationDistanceSquare;

    public static event Action<AdAndOwnerData> OnAlbomSelected;
    public static event Action<WorldMediaObjectController> OnInvisibled;

    protected override void Awake()
    {
        base.Awake();
        if (_starToImageTransformationDistanceSquare == 0)
        {
            _starToImageTransformationDistanceSquare = Mathf.Pow(Scriptables.Settings.Instance.StarToImageTransformationDistance, 2);
        }
    }

    protected virtual void Update()
    {
        // Example: a distance setting of 20 stores 400, so a camera 21 units away (441) disables
        // the panel.
        if (MyMath.DistanceSquare(transform.position, Camera.main.transform.position) > _starToImageTransformationDistanceSquare)
        {
            gameObject.SetActive(false);
            OnInvisibled?.Invoke(this);
        }
    }
    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected override void OnBecameVisible()
    {
        base.OnBecameVisible();
        // A view is sent only for an album with an id whose owner id is set and differs from the
        // current profile's id.
        if (_adAndOwnerData?.profileShortData?.id != null && _adAndOwnerData?.profileShortData?.id != RuntimeData.MyProfileData?.id && _adAndOwnerData?.adAlbomData?.id !=null)
        {
            RequestManager.AddViewToAd(_adAndOwnerData.adAlbomData.id, null, null);
        }
    }

    public void Initialize(AdAndOwnerData adAndOwnerData)
    {
        _adAndOwnerData = adAndOwnerData;
        // The album data is stored even when it has no media; in that case the base panel is left
        // as it was.
        if (adAndOwnerData?.adAlbomData?.medias == null || adAndOwnerData?.adAlbomData?.medias.Count == 0) { return; }
        base.Initialize(adAndOwnerData.adAlbomData.medias[0]);
        _adText.gameObject.SetActive(adAndOwnerData.adAlbomData.isAd);
    }

    public override void ClearAndReset()
    {
        base.ClearAndReset();
        _adAndOwnerData = null;
        _meshFilter.mesh = _squareSmoothMesh;
        _meshRenderer.materials = new Material[] { _edgeMaterial, _loadingMaterial };
    }

    public void DisableWithoutSavingPosition()
    {
        gameObject.SetActive(false);
        OnInvisibled?.Invoke(this);
    }

    protected override void VideoPlayerPrepareCompleted(UnityEngine.Video.VideoPlayer source)
    {
        base.VideoPlayerPrepareCompleted(source);
    }

    protected override void AdjustSize(Vector2 size)
    {
        base.AdjustSize(size);
        float ratioMinForSmoothMesh = 0.56f;
        float ratioMaxForSmoothMesh = 0.74f;
        float currentRatio = _mediaObject.localScale.x / _mediaObject.localScale.y;
        // Example: a 1080x1920 video is scaled 0.84375 by 1.5, a ratio of 0.5625, which falls
        // inside 0.56..0.74, so the smooth mesh is used; a square image has ratio 1 and gets the
        // plain mesh.
        if(currentRatio > ratioMinForSmoothMesh && currentRatio < ratioMaxForSmoothMesh )
        {
            _meshFilter.mesh = _squareSmoothMesh;
            _meshRenderer.materials = new Material[] { _edgeMaterial, _baseMaterialInstance };
            return;
        }
        _meshFilter.mesh = _squareMesh;
        _meshRenderer.materials = new Material[] { _baseMaterialInstance, _edgeMaterial };
    }
}
