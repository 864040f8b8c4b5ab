namespace UI
{
    /// <summary>
    /// A pooled view that drops the data it shows before reuse.
    /// </summary>
    public interface ICleanable
    {
        void Clean();
    }
}
