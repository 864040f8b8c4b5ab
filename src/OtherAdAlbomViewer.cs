/*
 * Ad viewer for another user's ad, which hands its menu the ad paired with the current profile's
 * short data once the base has initialised.
 */
using Data;
using UI;
using UnityEngine;

public class OtherAdAlbomViewer : AdAlbomViewer
{
    [SerializeField]
    private AdAlbomMenu _menu;

    protected override void OnInitialized()
    {

        AdAndOwnerData adAndOwner = new()
        {
            profileShortData = RuntimeData.CurrentProfileData.GetShortData(),
            adAlbomData = AlbomData as AdAlbomData
        };

        _menu.Set(adAndOwner);
    }
}
