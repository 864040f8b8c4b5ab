namespace UI
{
    /// <summary>
    /// An album item with sound; AlbomViewer keeps only the current item's sound on.
    /// </summary>
    public interface IVideoViewer
    {
        void EnableSound();
        void DisableSound();
    }
}
