/*
 * Plays a one-shot scale-up of the upload success view, then spawns a butterfly in front of the
 * main camera and releases this object through its AddressableReleaser. SetMediaAsChild puts the
 * uploaded media inside the view, scaled to fit.
 */
using DG.Tweening;
using UnityEngine;
using Utility;
using Zenject;

public class AdUploadingSuccesViewController : MonoBehaviour, IReleasable
{
    [SerializeField] private float _scalingDuration;
    [SerializeField] private float _scale;
    [SerializeField] private Ease _ease;
    [SerializeField] private float _butterflayDistanceFromView;
    [SerializeField] private RectTransform _mediaObjectParent;
    [Inject] private AssetsSpawner _assetsSpawner;
    void Start()
    {
        // The custom curve reaches 10% of the target by 30% of the duration, holds there until
        // 40%, then rises to the full scale.
        Keyframe[] keyframes = new Keyframe[] { new Keyframe(0, 0), new Keyframe(0.3f, 0.1f), new Keyframe(0.4f, 0.1f), new Keyframe(1f, 1f) };
        AnimationCurve animationCurve = new AnimationCurve(keyframes);
        Vector3 targetScale = Vector3.one * _scale;
        Tween tween = transform.DOScale(targetScale, _scalingDuration).SetEase(animationCurve);
        tween.onComplete += EndLife;
        tween.Play();
    }
    public void SetMediaAsChild(RectTransform mediaObject)
    {
        mediaObject.transform.SetParent(_mediaObjectParent);
        // Index 0 draws the media first, behind the view's other children.
        mediaObject.transform.SetSiblingIndex(0);
        // The fit is uniform and the smaller ratio wins; for example, a 200x100 parent and 400x100
        // media give min(0.5, 1) = 0.5.
        float scaleCoefficient = Mathf.Min(_mediaObjectParent.rect.width / mediaObject.rect.width, _mediaObjectParent.rect.height / mediaObject.rect.height);
        mediaObject.transform.localScale = new Vector3(scaleCoefficient, scaleCoefficient, scaleCoefficient);
    }
    private void EndLife()
    {
        Transform butterfly = _assetsSpawner.GetAdvertisementUploadSuccessButterfly(null).transform;
        Vector3 position = Camera.main.transform.position + transform.forward * _butterflayDistanceFromView;
        butterfly.SetPositionAndRotation(position, Quaternion.LookRotation(Camera.main.transform.forward));
        Release();
    }

    public void Release()
    {
        // Requires an AddressableReleaser component on the same object.
        GetComponent<AddressableReleaser>().Release();
    }
}
