/*
 * Keeps a VideoPlayer in a set supplied by a subclass while the player is in use. With _autoCache
 * on, the player is added once its preparation completes. It is removed whenever this component is
 * disabled. Cache and UnCache let other code add or remove it by hand.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Video;

public abstract class VideoCacher : MonoBehaviour
{
    [SerializeField] private VideoPlayer _videoPlayer;
    [SerializeField] private bool _autoCache = true;

    protected abstract HashSet<VideoPlayer> GetContainer();

    private void Awake()
    {
        if(_autoCache)
        {
            _videoPlayer.prepareCompleted += OnPrepareCompleted;
        }
    }

    private void OnDisable()
    {
        GetContainer().Remove(_videoPlayer);
    }

    private void OnDestroy()
    {
        _videoPlayer.prepareCompleted -= OnPrepareCompleted;
    }

    protected void OnPrepareCompleted(VideoPlayer source)
    {
        Cache();
    }

    public void Cache()
    {
        GetContainer().Add(_videoPlayer);
    }

    public void UnCache()
    {
        GetContainer().Remove(_videoPlayer);
    }
}
