/*
 * Personal album viewer that adds share and back buttons and shows the title and description of
 * the media currently displayed. SetFields runs after each page change, so the text follows the
 * swipe.
 */
using Data;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PersonalAlbomViewer : AlbomViewer
{
    [SerializeField]
    protected Button _shereButton;
    [SerializeField]
    protected Button _backButton;
    [SerializeField]
    protected TextMeshProUGUI _title;
    [SerializeField]
    protected TextMeshProUGUI _description;

    protected UnityAction _onCameBackNeed;

    protected virtual void Awake()
    {
        _shereButton.onClick.AddListener(ShareButtonClickHandler);
        _backButton.onClick.AddListener(BackButtonClickHandler);
    }

    /// <summary>
    /// The back callback is stored after the base setup; it is only read when the back button is
    /// pressed.
    /// </summary>
    public void Initialize<T>(T postData, UnityAction onCameBackNeed) where T : PersonalAlbomData
    {
        base.Initialize(postData);
        _onCameBackNeed = onCameBackNeed;
    }

    protected virtual void ShareButtonClickHandler()
    {

    }

    protected virtual void BackButtonClickHandler()
    {
        _onCameBackNeed?.Invoke();
        CloseView();
    }

    protected override void SetFields()
    {
        base.SetFields();

        // Relies on each media of the album being PersonalMediaData.
        PersonalMediaData personalMediaData = _albomData.GetMediaData(_currentMediaIndex) as PersonalMediaData;

        _title.text = personalMediaData.GetTitle();
        _description.text = personalMediaData.GetDescription();
    }

    protected virtual void CloseView()
    {
        gameObject.transform.parent.gameObject.SetActive(false);
    }
}
