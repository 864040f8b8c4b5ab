/*
 * Ad panel whose empty Update turns off the distance-based self-hiding.
 */
using UnityEngine;

public class WorldSingleMediaObjectController : WorldMediaObjectController
{
    protected override void Update()
    {

    }
}
