/// <summary>
/// The profile text RequestManager.UpdateStringData changes; the name is shown in its toast.
/// </summary>
public enum StringInfo
{
    Name,
    Bio,
    Email,
    PhoneNumber
}
