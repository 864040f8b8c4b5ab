namespace Utility.UI
{
    /// <summary>
    /// A view whose text can be set.
    /// </summary>
    public interface ITextSeter
    {
        void SetText(string text);
    }
}
