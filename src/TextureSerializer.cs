/*
 * Converts a texture to PNG bytes and back; Deserialize's 2x2 texture takes the decoded image's
 * size.
 */
using UnityEngine;

public static class TextureSerializer
{
    public static byte[] Serialize(Texture2D texture)
    {
        return texture.EncodeToPNG();
    }
    
        
    public static Texture2D Deserialize(byte[] bytes)
    {
        var texture = new Texture2D(2,2);
        
        texture.LoadImage(bytes);
        
        return texture;
    }
}
