/// <summary>
/// A video's rotation, plus a crashed mark that the ConsiderCrash getters respect.
/// </summary>
public interface IVideo
{
    float GetRotation();
    void SetRotation(float rotation);
    void SetAsCrashed();
    string GetPathConsiderCrash();
    float GetRotationConsiderCrash();
}
