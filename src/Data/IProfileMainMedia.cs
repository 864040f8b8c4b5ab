/// <summary>
/// A marker interface, with no members, for a profile's main media.
/// </summary>
public interface IProfileMainMedia
{
}
