/// <summary>
/// Getters and setters for a personal media item's title and description.
/// </summary>
public interface IPersonalMedia
{
    string GetTitle();
    void SetTitle(string title);
    string GetDescription();
    void SetDescription(string description);
}
