/*
 * Pairs a MediaLocation with the Transform used as its pivot.
 */
using UnityEngine;
public class MediaSharingData
{
    public MediaLocation Location;
    public Transform PivotObject;
}
