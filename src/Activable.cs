public class Activable : IActivable
{
    /// <summary>
    /// Both methods are empty and change no state.
    /// </summary>
    public void Activate()
    {
    }

    public void Deactivate()
    {
    }
}
