/*
 * Fills an info card with an ad album's link, price, title and description and attaches it to a
 * media panel. Initialize reads the album's first media as AdMediaData and writes each text to
 * both a front and a back copy of the card. The link and price rows start hidden and appear only
 * for a non-empty link or a non-negative price. SetDefault moves the card back under its default
 * parent and hides it until the next Initialize.
 */
using Data;
using TMPro;
using UnityEngine;

public class WorldMediaCanvasController : MonoBehaviour
{
    [SerializeField] private Transform _defaultPrent;
    [SerializeField] private Transform _frontView;
    [SerializeField] private Transform _fbackView;
    [SerializeField] private GameObject _frontLinkObject;
    [SerializeField] private GameObject _backLinkObject;
    [SerializeField] private GameObject _frontPriceObject;
    [SerializeField] private GameObject _backPriceObject;
    [SerializeField] private TextMeshProUGUI _frontLink;
    [SerializeField] private TextMeshProUGUI _backLink;
    [SerializeField] private TextMeshProUGUI _frontPrice;
    [SerializeField] private TextMeshProUGUI _backPrice;
    [SerializeField] private TextMeshProUGUI _frontTitle;
    [SerializeField] private TextMeshProUGUI _backTitle;
    [SerializeField] private TextMeshProUGUI _frontDescription;
    [SerializeField] private TextMeshProUGUI _backDescription;

    public void Initialize(WorldMediaObjectController mediaObject)
    {
        // Albums with no media are ignored, leaving the card as it was.
        if (mediaObject == null || mediaObject.AdAndOwnerData.adAlbomData.medias.Count==0) { return; }
        // Rows are hidden first so a link or price from the previous panel does not stay visible.
        DisableFields();
        gameObject.SetActive(true);
        // The card is parented to the panel with zero local offset and rotation, so it follows the
        // panel; its 1 by 1.5 size matches the panel's loading frame.
        transform.SetParent(mediaObject.transform);
        transform.localPosition = Vector3.zero;
        transform.localEulerAngles = Vector3.zero;
        GetComponent<RectTransform>().sizeDelta = new Vector2(1, 1.5f);
        AdMediaData adMedia = mediaObject.AdAndOwnerData.adAlbomData.medias[0] as AdMediaData;
        if (!string.IsNullOrEmpty(mediaObject.AdAndOwnerData.adAlbomData.link))
        {
            _frontLinkObject.SetActive(true);
            _backLinkObject.SetActive(true);
            _frontLink.text = mediaObject.AdAndOwnerData.adAlbomData.link;
            _backLink.text = mediaObject.AdAndOwnerData.adAlbomData.link;
        }
        // A price of zero is shown; only a negative value hides the price rows.
        if (adMedia.price>=0)
        {
            _frontPriceObject.SetActive(true);
            _backPriceObject.SetActive(true);
            _frontPrice.text = adMedia.price.ToString();
            _backPrice.text = adMedia.price.ToString();
        }
        _frontTitle.text = adMedia.title;
        _backTitle.text = adMedia.title;
        _frontDescription.text = adMedia.description;
        _backDescription.text = adMedia.description;
    }

    public void SetDefault()
    {
        transform.SetParent(_defaultPrent);
        gameObject.SetActive(false);
    }

    private void DisableFields()
    {

        _frontLinkObject.SetActive(false);
        _backLinkObject.SetActive(false);
        _frontPriceObject.SetActive(false);
        _backPriceObject.SetActive(false);
    }
}
