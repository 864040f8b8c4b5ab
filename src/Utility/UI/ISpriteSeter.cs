using UnityEngine;

namespace Utility.UI
{
    /// <summary>
    /// A view whose sprite can be set.
    /// </summary>
    public interface ISpriteSeter
    {
        void SetSprite(Sprite sprite);
    }
}
