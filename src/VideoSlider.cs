/*
 * Binds a slider and a remaining-time label to a video player. Each frame the slider follows
 * playback unless the user is holding it, and moving the slider seeks the video to that fraction
 * of its length.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;
using System;

public class VideoSlider : MonoBehaviour
{
    [SerializeField] private Slider _slider;
	[SerializeField] private TextMeshProUGUI _remainingTime;

	VideoPlayer _videoPlayer;

	bool _isSliderHolded;

	private void Awake()
	{
		_slider.onValueChanged.AddListener(SetVideoFrame);
	}
	
	private void Update()
	{
		if(_videoPlayer == null) return;

		if(!_isSliderHolded)
			_slider.SetValueWithoutNotify((float)(_videoPlayer.time / _videoPlayer.length));

		_remainingTime.text = GetTime(_videoPlayer.length - _videoPlayer.time);
	}

	public void InitializeAndActivate(VideoPlayer videoPlayer)
	{
		if(videoPlayer == null)
		{
			Debug.Log("null");
			return;
		}

        _videoPlayer = videoPlayer;
		_isSliderHolded = false;

		gameObject.SetActive(true);
	}

	public void OnSliderPointDown() 
	{
		_isSliderHolded = true;
	}
	
	public void OnSliderPointUp()
	{
		_isSliderHolded = false;
	}

	private void SetVideoFrame(float sliderValue) 
	{
		_videoPlayer.time = _videoPlayer.length * sliderValue;
	}

    private string GetTime(double seconds)
	{
		TimeSpan t = TimeSpan.FromSeconds(seconds);

		// Hours appear only when there is at least one: 3725 seconds gives "01:02:05", and 65
		// gives "01:05".
		string h = t.Hours <= 0 ? "" : t.Hours.ToString().PadLeft(2, '0') + ":";
		string m = t.Minutes.ToString().PadLeft(2, '0');
		string s = t.Seconds.ToString().PadLeft(2, '0');

		return h + m + ":" + s;
	}
}
