/*
 * Gives the VideoCacher base the VideoPlayer set that Zenject injects under the "MyProfile" id.
 */
using System.Collections.Generic;
using UnityEngine.Video;
using Zenject;

public class MyProfileVideoCacher : VideoCacher
{
    [Inject(Id = "MyProfile")] 
    private readonly HashSet<VideoPlayer> _activeVideos;

    protected override HashSet<VideoPlayer> GetContainer()
    {
        return _activeVideos;
    }
}
