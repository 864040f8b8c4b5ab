/*
 * Extends the album viewer with ad fields: Initialize binds the album and a back callback, then
 * SetFields fills the link, price, ad label, title and description from the album and its current
 * media item. The back button runs that callback and then hides the viewer's parent object.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using Utility.UI;

public class AdAlbomViewer : AlbomViewer
{
    [SerializeField] protected Button _shereButton;
    [SerializeField] protected Button _backButton;
    [SerializeField] protected TextAutomover _title;
    [SerializeField] protected TextMeshProUGUI _description;
    [SerializeField] protected TextAutomover _link;
    [SerializeField] protected TextAutomover _price;
    [SerializeField] protected GameObject _linkObject;
    [SerializeField] protected GameObject _priceObject;
    [SerializeField] protected GameObject _adText;

    protected UnityAction _onCameBackNeed;

    /// <summary>
    /// Both buttons are optional; a listener is added only to a button that is assigned.
    /// </summary>
    protected virtual void Awake()
    {
        if (_shereButton != null)
        {
            _shereButton.onClick.AddListener(ShareButtonClickHandler);
        }
        if (_backButton != null)
        {
            _backButton.onClick.AddListener(BackButtonClickHandler);
        }
    }
    
    /// <summary>
    /// The base Initialize runs before the back callback is stored, and OnInitialized runs last as
    /// a hook for subclasses.
    /// </summary>
    public void Initialize<T>(T albomData, UnityAction onCameBackNeed) where T : Data.AdAlbomData
    {
        Initialize(albomData);
        _onCameBackNeed = onCameBackNeed;
        OnInitialized();
    }

    protected virtual void ShareButtonClickHandler()
    {
        return;
    }

    protected virtual void BackButtonClickHandler()
    {
        _onCameBackNeed?.Invoke();
        CloseView();
    }

    /// <summary>
    /// Expects the album to be an AdAlbomData and the current media an AdMediaData. The link row is
    /// hidden for a null or empty link, and the price row for a negative price, so a price of 0
    /// still shows as "$ 0".
    /// </summary>
    protected override void SetFields()
    {
        base.SetFields();
        Data.AdAlbomData adData = _albomData as Data.AdAlbomData;
        Data.AdMediaData adMedia = _albomData.GetMediaData(_currentMediaIndex) as Data.AdMediaData;
        if (string.IsNullOrEmpty(adData.link))
        {
            _linkObject.SetActive(false);
        }
        else
        {
            _linkObject.SetActive(true);
            _link.SetText(adData.link);
        }
        if(adMedia.GetPrice() < 0)
        {
            _priceObject.SetActive(false);
        }
        else
        {
            _priceObject.SetActive(true);
            _price.SetText("$ " + adMedia.GetPrice().ToString());
        }
        _adText.SetActive(adData.isAd);

        _title.SetText(adMedia.GetTitle());
        _description.text = adMedia.GetDescription();
    }

    protected void CloseView()
    {
        // Hides the parent rather than this object, so the whole container holding the viewer
        // closes.
        gameObject.transform.parent.gameObject.SetActive(false);
    }

    protected virtual void OnInitialized()
    {
        return;
    }
}
