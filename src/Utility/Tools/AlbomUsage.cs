namespace Utility.Tools
{
    /// <summary>
    /// What a PostMaker builds: a plain album, an ad album or a personal album.
    /// </summary>
    public enum AlbomUsage
    {
        Post,
        Advertisement,
        PersonalAlbom
    }
}
