namespace UnityEngine.Events
{
    /// <summary>
    /// A callback that answers with a value, the owner's reply to a question its view asks.
    /// </summary>
    public delegate TResult ReturnAction<TResult>();

    /// <summary>
    /// A callback that answers with a value about its argument.
    /// </summary>
    public delegate TResult ReturnAction<TResult, T0>(T0 arg0);
}
