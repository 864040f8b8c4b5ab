namespace Utility.UI
{
    /// <summary>
    /// The axis a list lays out its items along.
    /// </summary>
    public enum Direction
    {
        Horizontal,
        Vertical
    }
}
