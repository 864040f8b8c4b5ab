using Data;
using UI;
using UnityEngine;

/// <summary>
/// The root component of the AdsFeedViewer prefab, the feed opened from an ad in the world;
/// MenuManager opens and releases it.
/// </summary>
public class WorldAdFeedsViewer : MonoBehaviour
{
    [SerializeField] private AdFeedViewer _adFeedViewer;

    private void OnEnable()
    {
        ProfileShortDataViewer.OnSelected += OpenOwnersProfile;
    }

    private void OnDisable()
    {
        ProfileShortDataViewer.OnSelected -= OpenOwnersProfile;
    }

    /// <summary>
    /// The owner's card opens their profile, as MyProfileManager does for the cards on my page.
    /// </summary>
    private void OpenOwnersProfile(ProfileShortData owner, RectTransform button)
    {
        AppManager.Instance.OpenProfile(owner, button);
    }

    /// <summary>
    /// Shows the ad tapped in the world in the feed's viewer.
    /// </summary>
    public void InitializeAndActivate(AdAndOwnerData adAndOwnerData)
    {
        _adFeedViewer.gameObject.SetActive(true);
        _adFeedViewer.Initialize(adAndOwnerData);
    }

    /// <summary>
    /// The viewer's back button: MenuManager collapses it toward the ad and releases it.
    /// </summary>
    public void Close()
    {
        GetComponent<Utility.AddressableReleaser>().TryRelease(true);
    }
}
