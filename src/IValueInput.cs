using System;

/// <summary>
/// A value from an input source and the phases it goes through; ValueInput is the one kept in the
/// container under each id.
/// </summary>
public interface IValueInput<T>
{
    event Action<T> OnStarted;
    event Action<T> OnPerformed;
    event Action<T> OnCanceled;
    T GetValue();
}
