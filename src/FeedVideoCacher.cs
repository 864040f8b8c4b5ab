/*
 * Gives the VideoCacher base the VideoPlayer set that Zenject injects under the "Feed" id.
 */
using System.Collections.Generic;
using UnityEngine.Video;
using Zenject;

public class FeedVideoCacher : VideoCacher
{
    [Inject(Id = "Feed")] 
    private readonly HashSet<VideoPlayer> _activeVideos;    
    
    protected override HashSet<VideoPlayer> GetContainer()
    {
        return _activeVideos;
    }
}
