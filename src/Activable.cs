using UnityEngine;

/// <summary>
/// The activable of an object that is only followed: nothing on it switches on or off.
/// </summary>
public class Activable : MonoBehaviour, IActivable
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
