/// <summary>
/// Something switched on while the camera follows it (a vehicle, its wheels) and off again after.
/// </summary>
public interface IActivable
{
    void Activate();
    void Deactivate();
}
