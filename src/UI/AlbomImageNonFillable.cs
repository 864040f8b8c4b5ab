/*
 * Sizes an album image to its media and fits it to one side of its parent rather than filling it.
 */
using Data;
using UnityEngine;
namespace UI
{
    public class AlbomImageNonFillable : AlbomImage
    {
        public override void AdjustSize(Vector2 size)
        {
            SetSize(size, false);
        }
    }
}
