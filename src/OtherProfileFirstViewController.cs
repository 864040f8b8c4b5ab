/*
 * Shows another user's profile, with main media, karma, name and bio taken from the current
 * profile in runtime data, plus a collapsible top panel and album lists. A button animates the top
 * panel between opened and closed: it slides the panel and the button, grows or shrinks the media
 * area and resets the album scroll, with UI input blocked until the tween finishes. Selecting a
 * personal or ad album hides this view, opens the matching viewer with a callback that shows this
 * view again, and records a view on the server. The album selection events are static and stay
 * subscribed only while this object is enabled.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

public class OtherProfileFirstViewController : MonoBehaviour
{
    [SerializeField] private GameObject _backButton;
    [SerializeField] private UI.OtherProfilePersonalAlbomsView _albomsView;
    [SerializeField] private PersonalAlbomViewer _albomViewer;
    [SerializeField] private OtherAdAlbomViewer _otherAdAlbomViewer;
    [SerializeField] private GameObject _profileMainMediaView;
    [SerializeField] private Karma _karma;
    [SerializeField] private Utility.UI.TextFieldAutoImageChanger _name;
    [SerializeField] private Utility.UI.TextAutomover _nameAutomover;
    [SerializeField] private Utility.UI.TextFieldAutoImageChanger _bio;
    [SerializeField] private Utility.UI.TextAutomover _bioAutomover;
    [SerializeField] private RectTransform _parentView;
    [SerializeField] private RectTransform _topView;
    [SerializeField] private RectTransform _mediasView;
    [SerializeField] private Button _topViewButton;
    [SerializeField] private RectTransform _albomsViewContent;
    [Header("Top view")]
    [SerializeField] private float _topViewOpenY;
    [SerializeField] private float _topViewCloseY;
    [SerializeField] private float _topViewButtonOpenY;
    [SerializeField] private float _topViewButtonCloseY;
    [SerializeField] private float _mediasViewOpenedHeight;
    [SerializeField] private float _mediasViewClosedHeight;

    [SerializeField] private float _animationDuration = 0.5f;

    private UnityAction _onTopViewOpened;

    /// <summary>
    /// Flipped only when the toggle animation completes, so during the tween it still describes the
    /// state before the toggle.
    /// </summary>
    private bool _isTopViewOpened = true;

    private void Awake()
	{
        _topViewButton.onClick.AddListener(ChangeTopViewActivity);
	}

    private void OnEnable()
	{
		UI.OtherPersonalAlbomPreviewer.OnSelected += OnAlbomSelected;
        UI.AdAlbomPreviewer.OnSelected += OnAdAlbomSelected;

    }
    private void OnDisable()
	{
		UI.OtherPersonalAlbomPreviewer.OnSelected -= OnAlbomSelected;
        UI.AdAlbomPreviewer.OnSelected -= OnAdAlbomSelected;
    }

    private void ActivateAndInitializeProfileMainMediaView(Data.MediaData mediadata)
	{
		// A null media leaves both media views as they were.
		if(mediadata == null) return;
		
		// Passing true finds the child views even while they are inactive.
		var imageView = _profileMainMediaView.GetComponentInChildren<UI.AlbomImage>(true);
		var videoView = _profileMainMediaView.GetComponentInChildren<UI.AlbomVideo>(true);

		UI.AlbomMedia view;
		// Media implementing IImage go to the image view, everything else goes to the video view,
		// and the view not chosen is hidden.
		if(mediadata is IImage)
		{
            videoView.gameObject.SetActive(false);
            view = imageView;
        }
		else 
		{
            imageView.gameObject.SetActive(false);
            view = videoView;
        }
        view.gameObject.SetActive(true);
        view.Initialize(mediadata);
    }

	public void SetState()
	{
        ActivateAndInitializeProfileMainMediaView(RuntimeData.CurrentProfileData.mainMedia);
        _karma.SetValue(RuntimeData.CurrentProfileData.karma);
        _name.SetText(RuntimeData.CurrentProfileData.name);
        _nameAutomover.SetText(RuntimeData.CurrentProfileData.name);
        _bio.SetText(RuntimeData.CurrentProfileData.bio);
        _bioAutomover.SetText(RuntimeData.CurrentProfileData.bio);
    }

    private void ChangeTopViewActivity()
    {
		// 540 degrees is one and a half turns, so each toggle leaves the button flipped by 180
		// degrees from where it started.
		var topViewButtonRotation = _topViewButton.transform.localEulerAngles + new Vector3(0, 0, 540);
        var topViewButtonRotationTween = _topViewButton.transform.DOLocalRotate(topViewButtonRotation, _animationDuration, RotateMode.FastBeyond360);

        Tween topViewMoveTween = null;
        Tween topViewButtonTween = null;

        Tween mediasViewTween = null;

        Tween albomsViewTween = null;

        if(_isTopViewOpened)
		{
			topViewMoveTween = _parentView.DOAnchorPosY(_topViewCloseY, _animationDuration);
            topViewButtonTween = _topViewButton.GetComponent<RectTransform>().DOAnchorPosY(_topViewButtonCloseY, _animationDuration);
			// Closing snaps the album content back to the top at once, while opening tweens it
			// there below.
			_albomsViewContent.anchoredPosition = new Vector2(_albomsViewContent.anchoredPosition.x, 0);
            _mediasView.gameObject.SetActive(true);
            mediasViewTween = _mediasView.DOSizeDelta(new Vector2(_mediasView.sizeDelta.x, _mediasViewOpenedHeight), _animationDuration);
        }
        else
		{
            topViewMoveTween = _parentView.DOAnchorPosY(_topViewOpenY, _animationDuration);
            topViewButtonTween = _topViewButton.GetComponent<RectTransform>().DOAnchorPosY(_topViewButtonOpenY, _animationDuration);
            mediasViewTween = _mediasView.DOSizeDelta(new Vector2(_mediasView.sizeDelta.x, _mediasViewClosedHeight), _animationDuration);
            albomsViewTween = _albomsViewContent.DOAnchorPosY(0, _animationDuration);
        }

		// UI input stays disabled until the sequence's completion handler enables it again.
		UI.PopUpManager.Instance.DisableUiInput();
		// The button spin is appended and the other tweens are joined to it, so all of them run
		// together over the same duration.
		var sequence = DOTween.Sequence()
			.Append(topViewButtonRotationTween)
            .Join(topViewMoveTween)
            .Join(topViewButtonTween)
            .Join(mediasViewTween);

		if(albomsViewTween != null) sequence.Join(albomsViewTween);
        
        sequence.onComplete += () =>
		{
            _isTopViewOpened = !_isTopViewOpened;

			// After opening, the media area is hidden only once its shrink tween has played out.
			if(_isTopViewOpened) _mediasView.gameObject.SetActive(false);

            UI.PopUpManager.Instance.EnableUiInput();

            if(_isTopViewOpened) _onTopViewOpened?.Invoke();
        };
        sequence.Play();
    }

    private void OnAlbomSelected(Data.PersonalAlbomData albomData)
    {
        // Deactivating runs OnDisable, which drops the album subscriptions until the viewer's
        // callback activates this view again.
        gameObject.SetActive(false);
       
		_albomViewer.transform.parent.gameObject.SetActive(true);
        _albomViewer.Initialize(albomData, OnCameBackFromAlbomViewerView);

        // The view is recorded with no success or error callbacks, so its result is not handled
        // here.
        RequestManager.AddViewToPersonalAlbum(albomData.id, null, null);
    }

    private void OnAdAlbomSelected(Data.AdAlbomData albomData)
    {
        gameObject.SetActive(false);
       
		_otherAdAlbomViewer.transform.parent.gameObject.SetActive(true);
        _otherAdAlbomViewer.Initialize(albomData, OnCameBackFromAlbomViewerView);

        RequestManager.AddViewToAd(albomData.id, null, null);
    }

    public void Prepare()
    {
        // The raycaster goes before the Canvas it depends on, and both removals take effect at the
        // end of the frame.
        Destroy(_backButton.GetComponent<GraphicRaycaster>());
        Destroy(_backButton.GetComponent<Canvas>());
    }

    private void OnCameBackFromAlbomViewerView()
    {
        gameObject.SetActive(true);
    }
}
