/// <summary>
/// The render texture sizes Settings keeps for videos.
/// </summary>
public enum RenderTextureResolution
{
    Low,
    Medium,
    Heigh
}
