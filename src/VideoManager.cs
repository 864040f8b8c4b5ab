/*
 * Pauses the videos of the page being left and plays those of the page being entered. It listens
 * to CurrentPageSeter.OnPageChanged only while enabled. Each page maps to one of the injected sets
 * that VideoCacher subclasses fill.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Video;

using Zenject;

using Utility;

public class VideoManager : MonoBehaviour
{
    [Inject(Id = "World")] private readonly HashSet<VideoPlayer> _worldActiveVideos;
    [Inject(Id = "Feed")] private readonly HashSet<VideoPlayer> _feedActiveVideos;
    [Inject(Id = "MyProfile")] private readonly HashSet<VideoPlayer> _myProfileActiveVideos;
    [Inject(Id = "OtherProfile")] private readonly HashSet<VideoPlayer> _otherProfileActiveVideos;

    private void OnEnable()
    {
        CurrentPageSeter.OnPageChanged += OnNavigated;
    }

    private void OnDisable()
    {
        CurrentPageSeter.OnPageChanged -= OnNavigated;
    }

    private void OnNavigated(Page newPage, Page oldPage)
    {
        // Desktop maps to the World set, Feed and MyProfile to their own sets, and every other
        // page falls back to OtherProfile.
        var newPageActiveVideos =
            newPage == Page.Desktop ? 
                _worldActiveVideos : 
                (newPage == Page.Feed ? 
                    _feedActiveVideos : 
                    (newPage == Page.MyProfile ? 
                        _myProfileActiveVideos : _otherProfileActiveVideos));
        var oldPageActiveVideos =
            oldPage == Page.Desktop ? 
                _worldActiveVideos : 
                (oldPage == Page.Feed ? 
                    _feedActiveVideos : 
                    (oldPage == Page.MyProfile ? 
                        _myProfileActiveVideos : _otherProfileActiveVideos));

        // Pausing comes before playing. If both pages map to the same set, for example two
        // non-Desktop, non-Feed, non-MyProfile pages, its videos are paused and then played again.
        PauseVideos(oldPageActiveVideos);
        PlayVideos(newPageActiveVideos);
    }

    /// <summary>
    /// The HashSet holds each player once, so each one gets a single Play call even if it was
    /// cached twice.
    /// </summary>
    private void PlayVideos(HashSet<VideoPlayer> videos)
    {
        foreach(var videoPlayer in videos)
        {
            videoPlayer.Play();
        }
    }

    private void PauseVideos(HashSet<VideoPlayer> videos)
    {
        foreach(var videoPlayer in videos)
        {
            videoPlayer.Pause();
        }
    }
}
