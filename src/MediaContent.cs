/*
 * Plain data holder for a media item's description and link.
 */
using UnityEngine;

public class MediaContent
{
    public string description;
    public string link;

}
