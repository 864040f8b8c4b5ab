using System;
using UnityEngine;

/// <summary>
/// Frees memory after media are dropped: the managed heap and the engine assets nothing uses any
/// more, such as the textures of removed media.
/// </summary>
public class MemoryCleaner
{
    public static MemoryCleaner Instance { get; } = new MemoryCleaner();

    /// <summary>
    /// With waitForFinalizers the objects whose finalizers free native memory are also gone before
    /// the assets are unloaded.
    /// </summary>
    public void MixedClean(bool waitForFinalizers = false)
    {
        GC.Collect();
        if (waitForFinalizers)
            GC.WaitForPendingFinalizers();
        Resources.UnloadUnusedAssets();
    }
}
