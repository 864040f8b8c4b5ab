/// <summary>
/// Review status of an ad; the names travel to and from the server.
/// </summary>
public enum AdStatus
{
    InReview,
    Active,
    Stoped,
    Expended,
    Rejected
}
