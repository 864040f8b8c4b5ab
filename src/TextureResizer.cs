/*
 * Shrinks a texture in place, keeping its aspect ratio, until neither side exceeds the limit
 * configured for its MediaUsage, then passes it to the callback. The callback runs synchronously
 * and receives the same Texture2D object whether or not the texture was resized.
 */
using System;
using UnityEngine;

public static class TextureResizer
{
    public static void ResizeTexture(Texture2D baseTexture, MediaUsage mediaUsage, Action<Texture2D> onNewTextureCreated)
    {
        var maxResolution = GetTextureMaxResolution(mediaUsage);

        Resize(baseTexture, onNewTextureCreated, maxResolution);
    }

    
    private static void Resize(Texture2D baseTexture, Action<Texture2D> onNewTextureCreated, int maxResolution)
    {
        if (baseTexture.width <= maxResolution && baseTexture.height <= maxResolution)
        {
            onNewTextureCreated(baseTexture);
            return;
        }
        
        // The larger overshoot sets the scale: 4000x3000 with limit 1000 gives ratio 4 and
        // 1000x750, and the int casts truncate any fraction.
        var ratio = Mathf.Max((float)baseTexture.width / maxResolution, (float)baseTexture.height / maxResolution);

        var newWidth = (int)(baseTexture.width / ratio);
        var newHeight = (int)(baseTexture.height / ratio);

        var resizedTexture = RenderTexture.GetTemporary(newWidth, newHeight, 0, RenderTextureFormat.ARGB32);

        Graphics.Blit(baseTexture, resizedTexture);

        // Blit copies the scaled image to the GPU first because Reinitialize discards the
        // texture's contents; ReadPixels then copies it back from the active render texture.
        baseTexture.Reinitialize(newWidth, newHeight);

        var previousActive = RenderTexture.active;

        RenderTexture.active = resizedTexture;

        baseTexture.ReadPixels(new Rect(0, 0, newWidth, newHeight), 0, 0);

        baseTexture.Apply(false, false);

        RenderTexture.active = previousActive;

        RenderTexture.ReleaseTemporary(resizedTexture);

        onNewTextureCreated(baseTexture);
    }

    private static int GetTextureMaxResolution(MediaUsage mediaUsage)
    {
        switch (mediaUsage)
        {
            case MediaUsage.Advertisement:
                return Scriptables.Settings.Instance.AdvertisementTextureMaxResolution;
            case MediaUsage.Personal:
                return Scriptables.Settings.Instance.PersonalTextureMaxResolution;
            case MediaUsage.ProfileMain:
                return Scriptables.Settings.Instance.ProfileMainTextureMaxResolution;
            default:
                return 1000;
        }
    }
}
