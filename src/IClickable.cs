/// <summary>
/// An object in the world that answers a click raycast on it.
/// </summary>
public interface IClickable
{
    void OnObjectClicked();
}
