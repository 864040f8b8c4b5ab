namespace UI
{
    /// <summary>
    /// An album item that reports its own selection.
    /// </summary>
    public interface ISelectable
    {
        void OnSelected();
    }
}
