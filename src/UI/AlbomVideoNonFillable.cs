/*
 * Same video view, but AdjustSize calls SetSize with false as its second argument.
 */
using UnityEngine;

namespace UI
{
    public class AlbomVideoNonFillable : AlbomVideo
    {
        public override void AdjustSize(Vector2 size)
        {
            SetSize(size, false);
        }
    }
}
