namespace Utility.UI
{
    /// <summary>
    /// Which height of a rect is measured: its pivot, its top edge or its bottom edge.
    /// </summary>
    public enum VerticalSide
    {
        Pivot,
        Top,
        Bottom
    }
}
