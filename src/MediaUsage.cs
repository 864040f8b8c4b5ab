/// <summary>
/// What picked media is for; it chooses the media data class and the texture size limit.
/// </summary>
public enum MediaUsage
{
    Post,
    Advertisement,
    ProfileMain,
    Personal
}
