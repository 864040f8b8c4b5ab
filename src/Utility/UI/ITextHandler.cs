namespace Utility.UI
{
    /// <summary>
    /// A view whose text can be both read and set.
    /// </summary>
    public interface ITextHandler : ITextSeter, ITextGeter
    {
    }
}
