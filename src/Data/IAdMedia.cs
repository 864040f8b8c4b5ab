/// <summary>
/// Getters and setters for an ad media item's title, description and price.
/// </summary>
public interface IAdMedia
{
    string GetTitle();
    void SetTitle(string title);
    string GetDescription();
    void SetDescription(string description);
    double GetPrice();
    void SetPrice(double price);
}
