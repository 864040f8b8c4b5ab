namespace Utility.UI
{
    /// <summary>
    /// A view whose text can be read.
    /// </summary>
    public interface ITextGeter
    {
        string GetText();
    }
}
