/*
 * Static event hub: any code can ask for a Transform to be followed or for following to stop, and
 * nothing happens if no one has subscribed.
 */
using System;
using UnityEngine;

public static class ICamFollowable
{
    public static event Action<Transform> OnFollowNeed;
    public static event Action OnUnfollowNeed;

    public static void OnFollowNeedInvoke(Transform target)
    {
        OnFollowNeed?.Invoke(target);
    }

    public static void OnUnfollowNeedInvoke()
    {
        OnUnfollowNeed?.Invoke();
    }
}
