/*
 * Keeps one butterfly child under this transform for each advertisement in the current profile
 * whose status is InReview. It re-counts whenever profile data is updated or the main page is
 * returned to. Missing butterflies are spawned in front of the camera, and surplus ones are
 * destroyed starting from the last child.
 */
using System.Linq;
using UnityEngine;
using Zenject;

public class ButterflysManager : MonoBehaviour
{
    [SerializeField] private float _butterflayDistanceFromView;
    [Inject] private AssetsSpawner _assetsSpawner;

    private void OnEnable()
    {
        AppManager.OnMyProfileDataUpdated += Check;
        MenuManager.OnReturnedToMainPage += Check;
    }
    private void OnDisable()
    {
        AppManager.OnMyProfileDataUpdated -= Check;
        MenuManager.OnReturnedToMainPage -= Check;
    }

    private void Check()
    {
        var adButterflys = RuntimeData.MyProfileData.advertisements.Count(ad => ad.status == AdStatus.InReview);
        // Example: 3 ads in review and 1 child make count 2, so two butterflies spawn, both at the
        // point _butterflayDistanceFromView ahead of the main camera.
        if (adButterflys > transform.childCount)
        {
            Vector3 worldPos = Camera.main.transform.position + Camera.main.transform.forward * _butterflayDistanceFromView;

            int count = adButterflys - transform.childCount;

            while (count-- > 0)
            {
                var butterfly = _assetsSpawner.GetAdvertisementUploadSuccessButterfly(transform);
                butterfly.transform.position = worldPos;
            }
        }
        else if (adButterflys < transform.childCount)
        {
            int count = transform.childCount - adButterflys;

            int childIndex = transform.childCount - 1;
            while (count-- > 0)
            {
                Destroy(transform.GetChild(childIndex).gameObject);
                childIndex--;
            }
        }
    }
}
