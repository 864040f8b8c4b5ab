/*
 * Gives the VideoCacher base the VideoPlayer set that Zenject injects under the "OtherProfile" id.
 */
using System.Collections.Generic;
using UnityEngine.Video;
using Zenject;

public class OtherProfileVideoCacher : VideoCacher
{
    [Inject(Id = "OtherProfile")] 
    private readonly HashSet<VideoPlayer> _activeVideos;

    protected override HashSet<VideoPlayer> GetContainer()
    {
        return _activeVideos;
    }
}
