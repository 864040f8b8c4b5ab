/*
 * Shows a created ad: on top of the base viewer's fields it fills the link, price, title and
 * description, the last three from the media now shown.
 */
using Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CreatedAdViewer : AdViewer
{
    [SerializeField]
    protected GameObject _linkObject;

    [SerializeField]
    protected GameObject _priceObject;

    [SerializeField]
    protected TextMeshProUGUI _link;

    [SerializeField]
    protected TextMeshProUGUI _price;

    [SerializeField]
    protected TextMeshProUGUI _title;

    [SerializeField]
    protected TextMeshProUGUI _description;

    /// <summary>
    /// Narrows the accepted data to MyAdAlbomData, which SetFields casts _albomData to.
    /// </summary>
    public void Initialize<T>(T postData) where T : MyAdAlbomData
    {
        base.Initialize<T>(postData);
    }

    protected override void SetFields()
    {
        base.SetFields();
        MyAdAlbomData myAdAlbomData = _albomData as MyAdAlbomData;
        IAdMedia iAdMedia = _albomData.GetMediaData(_currentMediaIndex) as IAdMedia;
        // An empty or missing link hides the whole link row instead of showing blank text.
        if (string.IsNullOrEmpty(myAdAlbomData.link))
        {
            _linkObject.SetActive(false);
        }
        else
        {
            _linkObject.SetActive(true);
            _link.text = myAdAlbomData.link;
        }

        // A negative price means no price and hides the row; 0 still shows, as "$ 0".
        if (iAdMedia.GetPrice() < 0)
        {
            _priceObject.SetActive(false);
        }
        else
        {
            _priceObject.SetActive(true);
            _price.text = "$ " + iAdMedia.GetPrice();
        }

        _title.text = iAdMedia.GetTitle();
        _description.text = iAdMedia.GetDescription();
    }
}
