/*
 * Puts its VideoPlayer in the shared "World" set, which VideoManager plays on the Desktop page and
 * pauses when leaving it.
 */
using System.Collections.Generic;

using UnityEngine.Video;

using Zenject;

public class WorldVideoCacher : VideoCacher
{
    [Inject(Id = "World")] private readonly HashSet<VideoPlayer> _activeVideos;

    protected override HashSet<VideoPlayer> GetContainer()
    {
        return _activeVideos;
    }
}
