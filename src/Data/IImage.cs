/*
 * Gives read and write access to the texture a media item holds.
 */
using UnityEngine;

public interface IImage
{
    Texture2D GetTexture();
    void SetTexture(Texture2D texture);
}
