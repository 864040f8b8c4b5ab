/// <summary>
/// A spawned addressable instance that can release itself.
/// </summary>
public interface IReleasable
{
    void Release();
}
