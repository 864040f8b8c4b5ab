/// <summary>
/// A view that can be put back to a fresh state before it is shown or reused.
/// </summary>
public interface IPreparable
{
    void Prepare();
}
