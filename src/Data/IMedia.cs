/// <summary>
/// A getter and a setter for a media item's path string.
/// </summary>
public interface IMedia
{
    string GetPath();
    void SetPath(string path);
}
