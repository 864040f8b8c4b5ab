/*
 * Exposes a texture's PNG encoding as a byte array through an extension method.
 */
using UnityEngine;

public static class TextureExtensions
{
    public static byte[] Serialize(this Texture2D texture)
    {
        return texture.EncodeToPNG();
    }
}
